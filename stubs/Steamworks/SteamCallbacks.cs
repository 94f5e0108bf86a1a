// Stand-in for the Steamworks.NET callback structs that src/ handles: the fields it reads.
namespace Steamworks
{
    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        /// <summary>0 for an unlock, not a progress report.</summary>
        public uint m_nMaxProgress;
    }

    public struct NumberOfCurrentPlayers_t
    {
        /// <summary>1 on success.</summary>
        public byte m_bSuccess;
        public int m_cPlayers;
    }
}
