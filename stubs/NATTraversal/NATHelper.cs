// Stand-in for NATTraversal.NATHelper (the NAT Traversal plug-in): there is no outside facilitator,
// router or relay offline. The facilitator that introduces peers is this process itself (its peers
// are the clients of its own server), so connecting to it succeeds one frame later.
using System;
using System.Collections;
using UnityEngine;

namespace NATTraversal
{
    public class NATHelper : MonoBehaviour
    {
        /// <summary>This process's id at the in-process facilitator.</summary>
        private const ulong LocalGuid = 1;

        [field: NonSerialized]
        public bool isConnectedToFacilitator { get; private set; }

        /// <summary>Looks for a UPnP router to open a port on; there is none, so nothing is opened.</summary>
        public void findNatDevice(Action onComplete = null)
        {
            onComplete?.Invoke();
        }

        /// <summary>Connects to the in-process facilitator on the next frame and tells every
        /// NetworkManager (OnDoneConnectingToFacilitator).</summary>
        public IEnumerator connectToNATFacilitator()
        {
            yield return null;
            isConnectedToFacilitator = true;
            foreach (NetworkManager manager in FindObjectsOfType<NetworkManager>())
                manager.OnDoneConnectingToFacilitator(LocalGuid);
        }
    }
}
