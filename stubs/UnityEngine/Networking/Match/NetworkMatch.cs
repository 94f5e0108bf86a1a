// Stand-in for UnityEngine.Networking.Match.NetworkMatch (Unity networking, UNET matchmaking): the
// matchmaking service is a folder in this machine's temp folder. A hosted match (advertised by the
// NAT plug-in's StartHostAll) is a file there, which the hosting NetworkMatch keeps current (its
// player count) and removes when its server stops; ListMatches reads the files whose host runs.
// A match's password is kept there as its hash, which JoinMatch checks; the list shows only
// whether a match has one.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
    public class NetworkMatch : MonoBehaviour
    {
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        /// <summary>One advertisement file.</summary>
        private class Advert
        {
            public ulong Id;
            public string Name;
            public int MaxSize;
            public int CurrentSize;
            public bool IsPrivate;
            public string PasswordHash;
            public string Address;
            public int Port;
            public int Process;
        }

        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "unet-matches");
        private static int _advertised;
        private Advert _advert;
        private string _file;

        /// <summary>Lists the matches of the running hosts a frame later, as the service's answer
        /// comes; a name filter keeps the names that hold it.</summary>
        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            return StartCoroutine(Listing(startPageNumber, resultPageSize, matchNameFilter ?? "", filterOutPrivateMatchesFromResults, callback));
        }

        private static IEnumerator Listing(int page, int size, string filter, bool noPrivate, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            yield return null;
            List<MatchInfoSnapshot> matches = new List<MatchInfoSnapshot>();
            foreach (string file in Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json").OrderBy(f => f).ToArray() : new string[0])
            {
                Advert ad = Read(file);
                if (ad == null)
                    continue;
                if (!Running(ad.Process))
                    File.Delete(file);
                else if (ad.Name.Contains(filter) && !(noPrivate && ad.IsPrivate))
                    matches.Add(new MatchInfoSnapshot((NetworkID)ad.Id, ad.Name, ad.MaxSize, ad.CurrentSize, ad.IsPrivate, ad.Address, ad.Port));
            }
            callback(true, "", matches.Skip(page * size).Take(size).ToList());
        }

        /// <summary>Joins a listed match a frame later, as the service's answer comes: refused when
        /// the match has ended or its password is not the one given.</summary>
        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            return StartCoroutine(Joining(netId, matchPassword ?? "", callback));
        }

        private static IEnumerator Joining(NetworkID netId, string password, DataResponseDelegate<MatchInfo> callback)
        {
            yield return null;
            Advert ad = Directory.Exists(Folder) ? Directory.GetFiles(Folder, "*.json").Select(Read).FirstOrDefault(a => a != null && a.Id == (ulong)netId && Running(a.Process)) : null;
            if (ad == null)
                callback(false, "The match does not exist.", null);
            else if (ad.IsPrivate && ad.PasswordHash != Hash(password))
                callback(false, "Wrong password.", null);
            else
                callback(true, "", new MatchInfo(netId));
        }

        private static string Hash(string password)
        {
            return System.Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password)));
        }

        /// <summary>The service's side of the plug-in's StartHostAll (not Unity API): advertises
        /// this process's server.</summary>
        internal void Advertise(string matchName, uint matchSize, string matchPassword, string address, int port)
        {
            Directory.CreateDirectory(Folder);
            _file = Path.Combine(Folder, Process.GetCurrentProcess().Id + "-" + ++_advertised + ".json");
            _advert = new Advert { Id = (ulong)Process.GetCurrentProcess().Id << 20 | (uint)_advertised, Name = matchName, MaxSize = (int)matchSize, CurrentSize = -1, IsPrivate = !string.IsNullOrEmpty(matchPassword), PasswordHash = Hash(matchPassword ?? ""), Address = address, Port = port, Process = Process.GetCurrentProcess().Id };
            Update();
        }

        /// <summary>Keeps the player count current; the match ends with its server.</summary>
        private void Update()
        {
            if (_file == null)
                return;
            if (!NetworkServer.active)
            {
                OnDestroy();
                return;
            }
            int players = NetworkServer.connections.Count(c => c != null);
            if (players == _advert.CurrentSize)
                return;
            _advert.CurrentSize = players;
            File.WriteAllText(_file + ".tmp", JsonConvert.SerializeObject(_advert));
            File.Move(_file + ".tmp", _file, true);
        }

        private void OnDestroy()
        {
            if (_file != null)
                File.Delete(_file);
            _file = null;
        }

        private static Advert Read(string file)
        {
            try
            {
                return JsonConvert.DeserializeObject<Advert>(File.ReadAllText(file));
            }
            catch (IOException)
            {
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static bool Running(int id)
        {
            try
            {
                return !Process.GetProcessById(id).HasExited;
            }
            catch (System.ArgumentException)
            {
                return false;
            }
        }
    }
}
