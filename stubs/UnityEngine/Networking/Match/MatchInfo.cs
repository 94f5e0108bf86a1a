// Stand-in for UnityEngine.Networking.Match.MatchInfo and UnityEngine.Networking.Types.NetworkID
// (Unity networking, UNET matchmaking): a match's id, and the matchmaker's answer to a join.
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }
}

namespace UnityEngine.Networking.Match
{
    public class MatchInfo
    {
        public NetworkID networkId { get; private set; }
        public string address { get; private set; }
        public int port { get; private set; }

        internal MatchInfo(NetworkID networkId, string address, int port)
        {
            this.networkId = networkId;
            this.address = address;
            this.port = port;
        }
    }
}
