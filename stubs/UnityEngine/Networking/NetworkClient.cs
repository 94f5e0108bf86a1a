// Stand-in for UnityEngine.Networking.NetworkClient (Unity networking, UNET): a client of this
// process. Connect reaches the server of this same process in memory when it listens on that port
// (whatever the address); otherwise it opens a socket to the address and port, which a server of
// another process accepts. Where none answers, the client gets a Disconnect on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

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
            NetworkConnection mine = new NetworkConnection(this, ++_sockets, 1, serverIp);
            if (NetworkServer.active && serverPort == NetworkServer.ListenPort)
            {
                Begin(mine, NetworkServer.Open(serverPort));
                return;
            }
            TcpClient tcp = new TcpClient { NoDelay = true };
            try
            {
                if (tcp.ConnectAsync(serverIp, serverPort).Wait(TimeSpan.FromSeconds(3)))
                    mine.Socket = tcp.Client;
            }
            catch (AggregateException)
            {
            }
            if (mine.Socket == null)
                tcp.Dispose();
            Begin(mine, null);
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
            if (theirs == null && mine.Socket == null)
            {
                mine.Post(MsgType.Disconnect);
                return;
            }
            if (theirs != null)
            {
                mine.Peer = theirs;
                theirs.Peer = mine;
                theirs.Post(MsgType.Connect);
            }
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
            foreach (NetworkClient c in _active)
                c.connection?.Close();
            _active.Clear();
            _sockets = 0;
        }
    }
}
