// Stand-in for UnityEngine.Networking.Match.MatchInfoSnapshot (Unity networking, UNET matchmaking):
// one listed match, as NetworkMatch.ListMatches reads it from its host's advertisement.
namespace UnityEngine.Networking.Match
{
    public class MatchInfoSnapshot
    {
        public string name { get; protected set; }
        public int maxSize { get; protected set; }
        public int currentSize { get; protected set; }

        /// <summary>Where the host's server listens (its direct address and port).</summary>
        internal string Address;
        internal int Port;

        internal MatchInfoSnapshot(string name, int maxSize, int currentSize, string address, int port)
        {
            this.name = name;
            this.maxSize = maxSize;
            this.currentSize = currentSize;
            Address = address;
            Port = port;
        }
    }
}
