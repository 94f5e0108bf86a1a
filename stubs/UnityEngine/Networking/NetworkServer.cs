// Stand-in for UnityEngine.Networking.NetworkServer (Unity networking, UNET): the server of this
// process. Clients of the same process connect to it through in-memory connections; spawned
// objects are shared by the server and every client, since they all live in this process. Clients
// of other processes connect through a loopback socket on the listened port; they get the
// messages, but spawned objects are not replicated to them (that is the engine's work).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        private static readonly List<NetworkConnection> _connections = new List<NetworkConnection>();
        private static readonly List<NetworkIdentity> _objects = new List<NetworkIdentity>();
        internal static readonly Dictionary<short, NetworkMessageDelegate> Handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static int _nextConnectionId = 1;
        private static uint _nextNetId = 1;
        private static TcpListener _listener;

        /// <summary>The port Listen was given, -1 when not listening.</summary>
        internal static int ListenPort = -1;

        /// <summary>How many remote (not local) clients may be connected at once.</summary>
        internal static int MaxConnections = 4;

        public static bool active { get; private set; }

        /// <summary>The server's end of the host's local client, once it is connected.</summary>
        public static NetworkConnection localConnection { get; private set; }

        /// <summary>Indexed by connectionId; closed connections leave null.</summary>
        public static ReadOnlyCollection<NetworkConnection> connections
        {
            get { return _connections.AsReadOnly(); }
        }

        /// <summary>Listens on the port of this machine's loopback; false when it is taken.</summary>
        public static bool Listen(int serverPort)
        {
            NetworkPump.Ensure();
            try
            {
                _listener?.Stop();
                _listener = new TcpListener(IPAddress.Loopback, serverPort);
                _listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("NetworkServer.Listen: port " + serverPort + ": " + e.Message);
                _listener = null;
                return false;
            }
            active = true;
            ListenPort = serverPort;
            if (!Handlers.ContainsKey(MsgType.Ready))
                Handlers[MsgType.Ready] = msg => SetClientReady(msg.conn);
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            NetworkPump.Ensure();
            Handlers[msgType] = handler;
        }

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool result = true;
            foreach (NetworkConnection conn in _connections.ToArray())
                if (conn != null)
                    result &= conn.Send(msgType, msg);
            return result;
        }

        public static bool SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection conn = connectionId >= 0 && connectionId < _connections.Count ? _connections[connectionId] : null;
            if (conn == null)
            {
                Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list");
                return false;
            }
            return conn.Send(msgType, msg);
        }

        /// <summary>Gives the object a netId; OnStartServer runs, and OnStartClient once a client is ready.</summary>
        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null)
            {
                Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj);
                return;
            }
            if (identity.isServer)
                return;
            _objects.Add(identity);
            identity.StartServer(_nextNetId++);
            if (_connections.Any(c => c != null && c.isReady))
                identity.StartClient();
            identity.CheckAuthority();
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            if (conn == null || !conn.isReady)
            {
                Debug.LogError("SpawnWithClientAuthority NetworkConnection is not ready!");
                return false;
            }
            Spawn(obj);
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            return identity != null && identity.isServer && identity.AssignOwner(conn);
        }

        /// <summary>Makes the object the connection's player: spawned, owned by the connection, and
        /// for the host's local connection the local player (OnStartLocalPlayer).</summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            if (!active || identity == null)
            {
                Debug.LogError("AddPlayer: server not active or playerGameObject has no NetworkIdentity: " + player);
                return false;
            }
            if (conn.FindPlayer(playerControllerId) != null)
            {
                Debug.LogError("AddPlayer: player object already exists for playerControllerId of " + playerControllerId);
                return false;
            }
            PlayerController pc = new PlayerController(player, playerControllerId);
            conn.playerControllers.Add(pc);
            conn.Peer?.playerControllers.Add(pc);
            identity.SetPlayer(conn, playerControllerId);
            Spawn(player);
            identity.CheckAuthority();
            if (identity.isLocalPlayer)
                identity.StartLocalPlayer();
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null)
                Unspawn(identity);
            Object.Destroy(obj);
        }

        public static void SetClientReady(NetworkConnection conn)
        {
            conn.isReady = true;
            foreach (NetworkIdentity identity in _objects.ToArray())
                identity.StartClient();
        }

        /// <summary>Drops every connection; remote clients get a Disconnect message.</summary>
        public static void DisconnectAll()
        {
            foreach (NetworkConnection conn in _connections.ToArray())
                conn?.Disconnect();
            localConnection = null;
        }

        public static void Shutdown()
        {
            DisconnectAll();
            Clear();
        }

        internal static bool Accept(NetworkConnection conn)
        {
            if (!active)
            {
                conn.Disconnect();
                return false;
            }
            while (_connections.Count <= conn.connectionId)
                _connections.Add(null);
            _connections[conn.connectionId] = conn;
            if (conn.IsLocal)
                localConnection = conn;
            return true;
        }

        internal static void Forget(NetworkConnection conn)
        {
            int index = _connections.IndexOf(conn);
            if (index >= 0)
                _connections[index] = null;
            if (localConnection == conn)
                localConnection = null;
        }

        /// <summary>A server end for a connecting remote client, or null if none listens on that
        /// port or the server is full.</summary>
        internal static NetworkConnection Open(int port)
        {
            if (!active || port != ListenPort || _connections.Count(c => c != null && !c.IsLocal) >= MaxConnections)
                return null;
            return new NetworkConnection(null, 0, _nextConnectionId++, "localhost");
        }

        /// <summary>Called by the pump each frame: each remote client that connected gets a
        /// server end, whose Connect is handled on the next frame (a full server closes it).</summary>
        internal static void AcceptPending()
        {
            while (_listener != null && _listener.Pending())
            {
                Socket socket = _listener.AcceptSocket();
                NetworkConnection conn = Open(ListenPort);
                if (conn == null)
                {
                    socket.Close();
                    continue;
                }
                socket.NoDelay = true;
                conn.Socket = socket;
                conn.address = ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
                conn.Post(MsgType.Connect);
            }
        }

        internal static void Unspawn(NetworkIdentity identity)
        {
            if (_objects.Remove(identity))
                identity.ClearState();
        }

        internal static NetworkIdentity[] Spawned()
        {
            return _objects.ToArray();
        }

        internal static IEnumerable<NetworkConnection> OpenConnections()
        {
            return _connections.Where(c => c != null && c.isConnected);
        }

        /// <summary>Forgets every connection, handler and spawned object, without messages.</summary>
        internal static void Clear()
        {
            foreach (NetworkIdentity identity in _objects)
                identity.ClearState();
            _objects.Clear();
            foreach (NetworkConnection conn in _connections.ToArray())
                conn?.Close();
            _connections.Clear();
            _listener?.Stop();
            _listener = null;
            Handlers.Clear();
            localConnection = null;
            active = false;
            ListenPort = -1;
            _nextConnectionId = 1;
        }
    }
}
