// Stand-in for UnityEngine.Networking.NetworkConnection (Unity networking, UNET): one end of a link
// between a client and a server: in memory within this process, or a loopback socket to another
// process. Send serializes the message and the other end reads it with a NetworkReader on its next
// frame (see NetworkPump); on a socket it goes as UNET frames it: size, type, the message's bytes.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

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

        /// <summary>The link to another process, instead of a Peer; and what came of it so far.</summary>
        internal Socket Socket;
        private readonly List<byte> _inbox = new List<byte>();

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
            byte[] bytes = writer.ToArray();
            if (Socket == null)
            {
                NetworkPump.Post(Peer, msgType, bytes);
                return true;
            }
            if (bytes.Length > ushort.MaxValue)
            {
                Debug.LogError("NetworkConnection Send: message " + msgType + " is too large (" + bytes.Length + " bytes)");
                return false;
            }
            byte[] frame = new byte[4 + bytes.Length];
            BitConverter.GetBytes((ushort)bytes.Length).CopyTo(frame, 0);
            BitConverter.GetBytes(msgType).CopyTo(frame, 2);
            bytes.CopyTo(frame, 4);
            try
            {
                Socket.Send(frame);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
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
            Socket?.Close();
            if (Client == null)
                NetworkServer.Forget(this);
        }

        /// <summary>Called by the pump each frame for a socket link: hands each whole frame that
        /// came to Receive; a closed socket is a Disconnect.</summary>
        internal void Poll()
        {
            try
            {
                if (Socket.Available == 0)
                {
                    if (Socket.Poll(0, SelectMode.SelectRead))
                        Receive(MsgType.Disconnect, NoBytes);
                    return;
                }
                byte[] chunk = new byte[Socket.Available];
                _inbox.AddRange(new ArraySegment<byte>(chunk, 0, Socket.Receive(chunk)));
            }
            catch (SocketException)
            {
                Receive(MsgType.Disconnect, NoBytes);
                return;
            }
            while (!_closed && _inbox.Count >= 4)
            {
                byte[] header = _inbox.GetRange(0, 4).ToArray();
                int size = BitConverter.ToUInt16(header, 0);
                if (_inbox.Count < 4 + size)
                    return;
                byte[] bytes = _inbox.GetRange(4, size).ToArray();
                _inbox.RemoveRange(0, 4 + size);
                Receive(BitConverter.ToInt16(header, 2), bytes);
            }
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
