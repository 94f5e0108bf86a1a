// Stand-in for UnityEngine.Networking.NetworkClient (Unity networking, UNET): a client of this
// process. Connect reaches the server of this same process when it listens on that port (the only
// server there is, whatever the address); otherwise the client gets a Disconnect on the next frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        private static readonly List<NetworkClient> _active = new List<NetworkClient>();
        private static int _sockets;
        internal readonly Dictionary<short, NetworkMessageDelegate> Handlers = new Dictionary<short, NetworkMessageDelegate>();

        /// <summary>Some client has connected (or tried to) and has not been shut down.</summary>
        public static bool active
        {
            get { return _active.Count > 0; }
        }

        public NetworkConnection connection { get; private set; }

        public bool isConnected
        {
            get { return connection != null && connection.isConnected; }
        }

        public void Connect(string serverIp, int serverPort)
        {
            Begin(new NetworkConnection(this, ++_sockets, 1, serverIp), NetworkServer.Open(serverPort));
        }

        /// <summary>The host's local client (Unity's ClientScene.ConnectLocalServer).</summary>
        internal void ConnectLocalServer()
        {
            Begin(new NetworkConnection(this, -1, 0, "localServer"), new NetworkConnection(null, -1, 0, "localClient"));
        }

        private void Begin(NetworkConnection mine, NetworkConnection theirs)
        {
            NetworkPump.Ensure();
            if (!_active.Contains(this))
                _active.Add(this);
            connection?.Disconnect();
            connection = mine;
            if (theirs == null)
            {
                mine.Post(MsgType.Disconnect);
                return;
            }
            mine.Peer = theirs;
            theirs.Peer = mine;
            theirs.Post(MsgType.Connect);
            mine.Post(MsgType.Connect);
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            Handlers[msgType] = handler;
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return false;
            }
            return connection.Send(msgType, msg);
        }

        public void Disconnect()
        {
            connection?.Disconnect();
        }

        public void Shutdown()
        {
            Disconnect();
            _active.Remove(this);
        }

        internal static IEnumerable<NetworkConnection> OpenConnections()
        {
            return _active.Where(c => c.isConnected).Select(c => c.connection);
        }

        internal static void Clear()
        {
            _active.Clear();
            _sockets = 0;
        }
    }
}
