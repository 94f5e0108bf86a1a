// Stand-in for UnityEngine.Networking.Match.MatchInfoSnapshot (Unity networking, UNET matchmaking):
// one listed match, as NetworkMatch.ListMatches reads it from its host's advertisement.
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
    public class MatchInfoSnapshot
    {
        public string name { get; protected set; }
        public int maxSize { get; protected set; }
        public int currentSize { get; protected set; }
        public NetworkID networkId { get; protected set; }
        /// <summary>Whether the host gave the match a password.</summary>
        public bool isPrivate { get; protected set; }

        /// <summary>Where the host's server listens (its direct address and port).</summary>
        internal string Address;
        internal int Port;

        internal MatchInfoSnapshot(NetworkID networkId, string name, int maxSize, int currentSize, bool isPrivate, string address, int port)
        {
            this.networkId = networkId;
            this.isPrivate = isPrivate;
            this.name = name;
            this.maxSize = maxSize;
            this.currentSize = currentSize;
            Address = address;
            Port = port;
        }
    }
}
