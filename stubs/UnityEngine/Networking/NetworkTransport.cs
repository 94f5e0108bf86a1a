// Stand-in for UnityEngine.Networking.NetworkTransport and NetworkError (Unity networking, UNET):
// the round-trip time of a connection is two frames, since a message and its answer each arrive on
// the next frame; a loopback socket to another process is taken as the same, not measured.
using System.Linq;

namespace UnityEngine.Networking
{
    public static class NetworkTransport
    {
        /// <summary>Nothing to set up without sockets.</summary>
        public static void Init()
        {
        }

        /// <summary>The round-trip in ms of an open connection (by the hostId/connectionId of either
        /// end; the host's local link has hostId -1 and no transport, so it is not found).</summary>
        public static int GetCurrentRtt(int hostId, int connectionId, out byte error)
        {
            NetworkConnection[] open = NetworkServer.OpenConnections().Concat(NetworkClient.OpenConnections()).Where(c => c.hostId == hostId).ToArray();
            if (open.Length == 0)
            {
                error = (byte)NetworkError.WrongHost;
                return 0;
            }
            if (!open.Any(c => c.connectionId == connectionId))
            {
                error = (byte)NetworkError.WrongConnection;
                return 0;
            }
            error = (byte)NetworkError.Ok;
            return (int)System.Math.Round(2.0 * Engine.FrameTime * 1000.0);
        }
    }

    public enum NetworkError
    {
        Ok = 0,
        WrongHost = 1,
        WrongConnection = 2
    }
}
