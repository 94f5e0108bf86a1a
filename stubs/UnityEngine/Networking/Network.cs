// Stand-in for UnityEngine.Network (Unity's legacy networking, not UNET): the game never starts it,
// so it is never a client or a server.
namespace UnityEngine
{
    public sealed class Network
    {
        public static bool isClient
        {
            get { return false; }
        }

        public static bool isServer
        {
            get { return false; }
        }
    }
}
