// Stand-in for NATTraversal.NetworkManager (the NAT Traversal plug-in's UNET NetworkManager): starts
// a host, server or client and calls the virtual callbacks as connections, readiness and players
// come and go. Without a facilitator or relay, a join is a direct connection.
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;

namespace NATTraversal
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public int maxConnections = 4;
        public GameObject playerPrefab;

        /// <summary>The client this manager started (the local client when hosting).</summary>
        [NonSerialized] public NetworkClient client;
        [NonSerialized] public NetworkMatch matchMaker;

        /// <summary>A joining client's links to the host: only the direct one is ever made here;
        /// a host has none (its local client is only in client).</summary>
        [NonSerialized] public NetworkClient directClient;
        [NonSerialized] public NetworkClient punchthroughClient;
        [NonSerialized] public NetworkClient relayClient;

        /// <summary>One manager per process; it survives scene loads and a later one destroys itself.</summary>
        public virtual void Awake()
        {
            if (singleton != null && singleton != this)
            {
                Debug.Log("Multiple NetworkManagers detected in the scene. Only one NetworkManager can exist at a time. The duplicate NetworkManager will not be used.");
                Destroy(gameObject);
                return;
            }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>The plug-in polls its NAT links here; messages are delivered by the UNET stand-in.</summary>
        public virtual void Update()
        {
        }

        public void StartMatchMaker()
        {
            if (matchMaker == null)
                matchMaker = gameObject.AddComponent<NetworkMatch>();
        }

        public bool StartServer()
        {
            NetworkServer.MaxConnections = maxConnections;
            if (!NetworkServer.Listen(networkPort))
                return false;
            NetworkServer.RegisterHandler(MsgType.Connect, msg => OnServerConnect(msg.conn));
            NetworkServer.RegisterHandler(MsgType.Disconnect, msg => OnServerDisconnect(msg.conn));
            NetworkServer.RegisterHandler(MsgType.Ready, msg => OnServerReady(msg.conn));
            NetworkServer.RegisterHandler(MsgType.AddPlayer, msg =>
            {
                AddPlayerMessage add = msg.ReadMessage<AddPlayerMessage>();
                OnServerAddPlayer(msg.conn, add.playerControllerId, new NetworkReader(add.msgData));
            });
            NetworkServer.RegisterHandler(MsgType.RemovePlayer, msg =>
            {
                RemovePlayerMessage remove = msg.ReadMessage<RemovePlayerMessage>();
                PlayerController player = msg.conn.FindPlayer(remove.playerControllerId);
                if (player == null)
                    return;
                OnServerRemovePlayer(msg.conn, player);
                msg.conn.playerControllers.Remove(player);
            });
            return true;
        }

        /// <summary>Server plus a local client joined to it in memory.</summary>
        public NetworkClient StartHost()
        {
            if (!StartServer())
                return null;
            client = NewClient();
            client.ConnectLocalServer();
            return client;
        }

        /// <summary>Hosts as StartHost does and advertises the match at the matchmaker with this
        /// host's address and port (hostPort 0 keeps networkPort).</summary>
        public NetworkClient StartHostAll(string matchName, uint matchSize, bool matchAdvertise = true, string matchPassword = "", int eloScoreForMatch = 0, int requestDomain = 0, int hostPort = 0)
        {
            maxConnections = (int)matchSize;
            if (hostPort != 0)
                networkPort = hostPort;
            NetworkClient host = StartHost();
            StartMatchMaker();
            if (host != null && matchAdvertise)
                matchMaker.Advertise(matchName, matchSize, matchPassword, networkAddress, networkPort);
            return host;
        }

        /// <summary>Joins a listed match. The plug-in tries the host's direct address, punch-through
        /// and the relay; without a facilitator only the direct connection is made.</summary>
        public NetworkClient StartClientAll(MatchInfoSnapshot match)
        {
            networkAddress = match.Address;
            networkPort = match.Port;
            return StartClient();
        }

        /// <summary>Joins the server at networkAddress:networkPort by a direct connection.</summary>
        public NetworkClient StartClient()
        {
            client = directClient = NewClient();
            client.Connect(networkAddress, networkPort);
            return client;
        }

        public void StopHost()
        {
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            NetworkServer.Shutdown();
        }

        public void StopClient()
        {
            client?.Shutdown();
            client = directClient = punchthroughClient = relayClient = null;
        }

        private NetworkClient NewClient()
        {
            NetworkClient c = new NetworkClient();
            c.RegisterHandler(MsgType.Connect, msg => OnClientConnect(msg.conn));
            c.RegisterHandler(MsgType.Disconnect, msg => OnClientDisconnect(msg.conn));
            return c;
        }

        public virtual void OnServerConnect(NetworkConnection conn)
        {
        }

        /// <summary>Destroys the connection's players.</summary>
        public virtual void OnServerDisconnect(NetworkConnection conn)
        {
            foreach (PlayerController player in conn.playerControllers.ToArray())
                if (player.gameObject != null)
                    NetworkServer.Destroy(player.gameObject);
            conn.playerControllers.Clear();
        }

        public virtual void OnServerReady(NetworkConnection conn)
        {
            NetworkServer.SetClientReady(conn);
        }

        /// <summary>Spawns playerPrefab as the connection's player.</summary>
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader)
        {
            if (playerPrefab == null)
            {
                Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object.");
                return;
            }
            GameObject player = (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null)
                NetworkServer.Destroy(player.gameObject);
        }

        /// <summary>Becomes ready, and asks for a player when there is a playerPrefab.</summary>
        public virtual void OnClientConnect(NetworkConnection conn)
        {
            ClientScene.Ready(conn);
            if (playerPrefab != null)
                ClientScene.AddPlayer(conn, 0, null);
        }

        public virtual void OnClientDisconnect(NetworkConnection conn)
        {
            StopClient();
        }

        /// <summary>Called when the facilitator answers: guid 0 means it failed.</summary>
        public virtual void OnDoneConnectingToFacilitator(ulong guid)
        {
        }
    }
}
