// Stand-in for UnityEngine.Networking.Match.MatchInfo and UnityEngine.Networking.Types.NetworkID
// (Unity networking, UNET matchmaking): a match's id, and the matchmaker's answer to a join.
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public NetworkID networkId { get; private set; }

        internal MatchInfo(NetworkID networkId)
        {
            this.networkId = networkId;
        }
    }
}
