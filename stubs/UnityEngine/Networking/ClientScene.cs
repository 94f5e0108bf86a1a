// Stand-in for UnityEngine.Networking.ClientScene (Unity networking, UNET): a client's side of
// readiness and players. Ready, AddPlayer and RemovePlayer are messages to the server, which answers
// with the NetworkManager's OnServerReady / OnServerAddPlayer / OnServerRemovePlayer.
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public static class ClientScene
    {
        private static NetworkConnection _readyConnection;

        public static bool Ready(NetworkConnection conn)
        {
            if (conn == null || conn.isReady)
            {
                Debug.LogError(conn == null ? "Ready() called with invalid connection object: conn=null" : "A connection has already been set as ready. There can only be one.");
                return false;
            }
            if (!conn.Send(MsgType.Ready, new EmptyMessage()))
                return false;
            conn.isReady = true;
            _readyConnection = conn;
            return true;
        }

        /// <summary>Asks the server for a player; extraMessage reaches OnServerAddPlayer's reader.</summary>
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
        {
            if (readyConn == null || playerControllerId < 0 || readyConn.FindPlayer(playerControllerId) != null)
            {
                Debug.LogError("ClientScene::AddPlayer: no connection, or playerControllerId of " + playerControllerId + " is invalid or already in use.");
                return false;
            }
            if (!readyConn.isReady && !Ready(readyConn))
                return false;
            AddPlayerMessage msg = new AddPlayerMessage { playerControllerId = playerControllerId };
            if (extraMessage != null)
            {
                NetworkWriter writer = new NetworkWriter();
                extraMessage.Serialize(writer);
                msg.msgData = writer.ToArray();
                msg.msgSize = msg.msgData.Length;
            }
            return readyConn.Send(MsgType.AddPlayer, msg);
        }

        /// <summary>Asks the server to remove a player of the ready connection. The object is left
        /// to the server (it is the same object here).</summary>
        public static bool RemovePlayer(short playerControllerId)
        {
            PlayerController pc = _readyConnection?.FindPlayer(playerControllerId);
            if (pc == null)
            {
                Debug.LogError("Failed to find player ID " + playerControllerId);
                return false;
            }
            _readyConnection.playerControllers.Remove(pc);
            return _readyConnection.Send(MsgType.RemovePlayer, new RemovePlayerMessage { playerControllerId = playerControllerId });
        }

        /// <summary>Destroys every spawned object (the clients' objects are the server's here).</summary>
        public static void DestroyAllClientObjects()
        {
            foreach (NetworkIdentity identity in NetworkServer.Spawned())
            {
                NetworkServer.Unspawn(identity);
                Object.Destroy(identity.gameObject);
            }
        }

        internal static void Clear()
        {
            _readyConnection = null;
        }
    }
}
