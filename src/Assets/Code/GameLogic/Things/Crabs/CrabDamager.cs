/*
 * Tracks which ActiveThings overlap this trigger by their rigidbodies, ignoring the owning crab's
 * own body. Start registers the component as its crab's Damager, so c must be set before then.
 * collidersIn keeps each entering collider, so a thing with several colliders stays listed until
 * the last one leaves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class CrabDamager : MonoBehaviour
    {
        public Crab c;
        /// <summary>
        /// Holds each thing once, however many of its colliders are inside.
        /// </summary>
        public List<ActiveThing> thingsIn = new List<ActiveThing>(10);
        private readonly List<Collider> collidersIn = new List<Collider>(10);

        void Start()
        {
            c.Damager = this;
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.attachedRigidbody != null && other.attachedRigidbody != c.rigidbody)
            {
                ActiveThing thing = other.attachedRigidbody.GetComponent<ActiveThing>();
                collidersIn.Add(other);

                if (!thingsIn.Contains(thing))
                {
                    thingsIn.Add(thing);
                }
            }
        }

        /// <summary>
        /// Removes a thing on exit only if it was listed and none of its colliders is still inside.
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            if (other.attachedRigidbody != null && other.attachedRigidbody != c.rigidbody)
            {
                ActiveThing thing = other.attachedRigidbody.GetComponent<ActiveThing>();
                collidersIn.RemoveAll(col => col == null || col == other);

                if (thingsIn.Contains(thing) && !collidersIn.Exists(col => col.attachedRigidbody == other.attachedRigidbody))
                {
                    thingsIn.Remove(thing);
                }
            }
        }
    }
}
