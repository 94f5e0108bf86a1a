// Stand-in for UnityEngine.Networking.NetworkConnection (Unity networking, UNET): one end of an
// in-memory link between a client and the server of this process. Send serializes the message and
// the other end reads it with a NetworkReader on the next frame (see NetworkPump).
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public class NetworkConnection
    {
        private static readonly byte[] NoBytes = new byte[0];

        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;
        public string address;

        /// <summary>The other end of the link.</summary>
        internal NetworkConnection Peer;

        /// <summary>The client that owns this end; null for the server's end.</summary>
        internal NetworkClient Client;

        private bool _closed;

        internal NetworkConnection(NetworkClient client, int hostId, int connectionId, string address)
        {
            Client = client;
            this.hostId = hostId;
            this.connectionId = connectionId;
            this.address = address;
        }

        public bool isConnected { get; private set; }

        public List<PlayerController> playerControllers { get; } = new List<PlayerController>();

        internal bool IsLocal
        {
            get { return hostId == -1; }
        }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected)
            {
                Debug.LogError("NetworkConnection Send: connection " + connectionId + " is not connected");
                return false;
            }
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            NetworkPump.Post(Peer, msgType, writer.ToArray());
            return true;
        }

        /// <summary>Closes this end; the other end gets a Disconnect message on the next frame,
        /// except the host's local client when the server drops it: that one closes silently, as
        /// in Unity.</summary>
        public void Disconnect()
        {
            if (_closed)
                return;
            Close();
            if (Peer == null)
                return;
            if (Client == null && IsLocal)
                Peer.Close();
            else
                NetworkPump.Post(Peer, MsgType.Disconnect, NoBytes);
        }

        internal void Close()
        {
            _closed = true;
            isConnected = false;
            isReady = false;
            if (Client == null)
                NetworkServer.Forget(this);
        }

        internal void Post(short msgType)
        {
            NetworkPump.Post(this, msgType, NoBytes);
        }

        /// <summary>Called by the pump with a message for this end.</summary>
        internal void Receive(short msgType, byte[] bytes)
        {
            if (_closed)
                return;
            if (msgType == MsgType.Connect)
            {
                if (Client == null && !NetworkServer.Accept(this))
                    return;
                isConnected = true;
            }
            else if (msgType == MsgType.Disconnect)
            {
                Close();
            }
            else if (!isConnected)
            {
                return;
            }
            Dictionary<short, NetworkMessageDelegate> handlers = Client != null ? Client.Handlers : NetworkServer.Handlers;
            if (handlers.TryGetValue(msgType, out NetworkMessageDelegate handler))
                handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(bytes) });
            else if (msgType > MsgType.Highest)
                Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
        }

        /// <summary>The live player of that id; a destroyed player object frees its id.</summary>
        internal PlayerController FindPlayer(short playerControllerId)
        {
            playerControllers.RemoveAll(p => p.gameObject == null);
            return playerControllers.Find(p => p.playerControllerId == playerControllerId);
        }

        public override string ToString()
        {
            return "hostId: " + hostId + " connectionId: " + connectionId + " isReady: " + isReady;
        }
    }
}
