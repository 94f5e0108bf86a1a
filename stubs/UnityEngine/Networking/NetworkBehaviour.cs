// Stand-in for UnityEngine.Networking.NetworkBehaviour (Unity networking, UNET): a MonoBehaviour
// that answers its network state from the NetworkIdentity beside it. [Command] and [ClientRpc]
// methods are plain methods: in one process, calling one runs it where host mode would run it.
using System;

namespace UnityEngine.Networking
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] private NetworkIdentity _identity;

        private NetworkIdentity Identity
        {
            get
            {
                if (_identity == null)
                    _identity = GetComponent<NetworkIdentity>();
                return _identity;
            }
        }

        public bool isServer
        {
            get { return Identity != null && Identity.isServer; }
        }

        public bool isClient
        {
            get { return Identity != null && Identity.isClient; }
        }

        public bool isLocalPlayer
        {
            get { return Identity != null && Identity.isLocalPlayer; }
        }

        public bool hasAuthority
        {
            get { return Identity != null && Identity.hasAuthority; }
        }

        public NetworkInstanceId netId
        {
            get { return Identity != null ? Identity.netId : default(NetworkInstanceId); }
        }

        public short playerControllerId
        {
            get { return Identity != null ? Identity.playerControllerId : (short)-1; }
        }

        public NetworkConnection connectionToClient
        {
            get { return Identity != null ? Identity.connectionToClient : null; }
        }

        public NetworkConnection connectionToServer
        {
            get { return Identity != null ? Identity.connectionToServer : null; }
        }

        public virtual void OnStartServer()
        {
        }

        public virtual void OnStartClient()
        {
        }

        public virtual void OnStartAuthority()
        {
        }

        public virtual void OnStartLocalPlayer()
        {
        }

        /// <summary>State sync. Never called here: every client shares the server's objects, so
        /// there is no copy to bring up to date.</summary>
        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            return false;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
        }
    }
}
