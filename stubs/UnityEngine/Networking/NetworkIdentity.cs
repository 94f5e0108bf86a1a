// Stand-in for UnityEngine.Networking.NetworkIdentity and NetworkInstanceId (Unity networking,
// UNET). Spawned objects are shared by the server and every client of this process, so the state
// answers as the host (server plus local client) sees it. Runtime state is not copied by Instantiate.
using System;

namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        [NonSerialized] private uint _netId;
        [NonSerialized] private bool _isClient;
        [NonSerialized] private bool _isLocalPlayer;
        [NonSerialized] private bool _authorityStarted;
        [NonSerialized] private short _playerControllerId = -1;
        [NonSerialized] private NetworkConnection _owner;

        public NetworkInstanceId netId
        {
            get { return new NetworkInstanceId(_netId); }
        }

        /// <summary>Spawned by the active server.</summary>
        public bool isServer
        {
            get { return _netId != 0 && NetworkServer.active; }
        }

        /// <summary>Spawned, and a client has been ready since.</summary>
        public bool isClient
        {
            get { return _netId != 0 && _isClient; }
        }

        /// <summary>The player object of the host's local connection.</summary>
        public bool isLocalPlayer
        {
            get { return _netId != 0 && _isLocalPlayer; }
        }

        /// <summary>True when this process's host controls the object: the server owns it, or the
        /// host's local connection does. False when a remote client owns it.</summary>
        public bool hasAuthority
        {
            get { return isServer && (_owner == null || _owner.IsLocal); }
        }

        public short playerControllerId
        {
            get { return _playerControllerId; }
        }

        /// <summary>The server's end of the owning client's connection.</summary>
        public NetworkConnection connectionToClient
        {
            get { return _owner; }
        }

        /// <summary>The owning client's end of its connection to the server.</summary>
        public NetworkConnection connectionToServer
        {
            get { return _owner?.Peer; }
        }

        public NetworkConnection clientAuthorityOwner
        {
            get { return _owner; }
        }

        internal void StartServer(uint netId)
        {
            _netId = netId;
            Notify(b => b.OnStartServer());
        }

        internal void StartClient()
        {
            if (_isClient || _netId == 0)
                return;
            _isClient = true;
            Notify(b => b.OnStartClient());
        }

        internal void CheckAuthority()
        {
            if (_authorityStarted || !hasAuthority)
                return;
            _authorityStarted = true;
            Notify(b => b.OnStartAuthority());
        }

        internal void StartLocalPlayer()
        {
            Notify(b => b.OnStartLocalPlayer());
        }

        internal void SetPlayer(NetworkConnection conn, short playerControllerId)
        {
            _owner = conn;
            _playerControllerId = playerControllerId;
            _isLocalPlayer = conn.IsLocal;
        }

        internal bool AssignOwner(NetworkConnection conn)
        {
            if (_owner != null && _owner != conn)
            {
                Debug.LogError("AssignClientAuthority for " + gameObject + " already has an owner. Use RemoveClientAuthority() first.");
                return false;
            }
            _owner = conn;
            CheckAuthority();
            return true;
        }

        internal void ClearState()
        {
            _netId = 0;
            _isClient = _isLocalPlayer = _authorityStarted = false;
            _playerControllerId = -1;
            _owner = null;
        }

        private void Notify(Action<NetworkBehaviour> callback)
        {
            foreach (NetworkBehaviour b in GetComponents<NetworkBehaviour>())
            {
                try
                {
                    callback(b);
                }
                catch (Exception e)
                {
                    NetworkPump.Report(e);
                }
            }
        }

        private void OnDestroy()
        {
            NetworkServer.Unspawn(this);
        }
    }

    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        public NetworkInstanceId(uint value)
        {
            Value = value;
        }

        public uint Value { get; }

        public bool IsEmpty()
        {
            return Value == 0;
        }

        public bool Equals(NetworkInstanceId other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is NetworkInstanceId other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (int)Value;
        }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b)
        {
            return a.Value == b.Value;
        }

        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b)
        {
            return a.Value != b.Value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
