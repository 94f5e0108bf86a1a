// Stand-in for Steamworks.SteamUserStats (Steamworks.NET): stats and achievements kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
    /// <summary>
    /// Keeps achievements in memory for the process. Answers arrive as queued callbacks (see
    /// <see cref="SteamAPI.RunCallbacks"/>).
    /// </summary>
    public static class SteamUserStats
    {
        /// <summary>Players signed in to the stand-in in this process.</summary>
        private const int SignedInPlayers = 1;

        private static readonly HashSet<string> _achieved = new HashSet<string>();
        private static readonly List<string> _unstored = new List<string>();

        /// <summary>Queues a successful <see cref="UserStatsReceived_t"/> for this app.</summary>
        public static bool RequestCurrentStats()
        {
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = GameId(), m_eResult = EResult.k_EResultOK });
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = _achieved.Contains(pchName);
            return true;
        }

        /// <summary>Unlocks the achievement; <see cref="StoreStats"/> reports it.</summary>
        public static bool SetAchievement(string pchName)
        {
            if (_achieved.Add(pchName))
            {
                _unstored.Add(pchName);
            }
            return true;
        }

        /// <summary>
        /// Queues a successful <see cref="UserStatsStored_t"/> and one <see cref="UserAchievementStored_t"/>
        /// per achievement unlocked since the last store.
        /// </summary>
        public static bool StoreStats()
        {
            ulong gameId = GameId();
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = gameId, m_eResult = EResult.k_EResultOK });
            foreach (string name in _unstored)
            {
                SteamAPI.Post(new UserAchievementStored_t { m_nGameID = gameId, m_rgchAchievementName = name });
            }
            _unstored.Clear();
            return true;
        }

        /// <summary>Its call result reports success and the players signed in here (1).</summary>
        public static SteamAPICall_t GetNumberOfCurrentPlayers()
        {
            return SteamAPI.PostCall(new NumberOfCurrentPlayers_t { m_bSuccess = 1, m_cPlayers = SignedInPlayers });
        }

        /// <summary>Host-only (tests): clears all achievements and drops queued callbacks and call results.</summary>
        public static void ResetForTests()
        {
            _achieved.Clear();
            _unstored.Clear();
            SteamAPI.ClearPending();
        }

        private static ulong GameId()
        {
            return (ulong)new CGameID(AppId_t.FeedAndGrowFish);
        }
    }
}
