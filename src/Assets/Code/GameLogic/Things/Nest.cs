/*
 * Nests register themselves in two static collections: TotalNests when Start runs, and AllNests
 * under the current owner type whenever OwnerType is set. Both collections must already be
 * assigned before either happens. In the editor, gizmo drawing creates an entrance child if there
 * is none, draws it, and keeps distance equal to the gap between entrance and nest.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Maps;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class Nest : ActiveThing
    {
        public static List<Nest> TotalNests;
        public static Dictionary<Type, List<Nest>> AllNests;
        public NestEntrance Entrance;

        /// <summary>
        /// Its enum value sets the gizmo sphere radius: small (1) draws radius 2 and large (3)
        /// draws radius 4.
        /// </summary>
        public NestType Type;
        public List<LivingEntity> Owners = new List<LivingEntity>();
        public float distance = 5;
        private System.Type _ownerType;

        public Type OwnerType
        {
            get { return _ownerType; }
            set
            {
                // Setting a type moves the nest from the previous type's list to the new one's;
                // null removes it from the current one.
                if (value != null)
                {
                    // Setting the same type again removes the nest and adds it back, so each list
                    // holds it once. The old key always exists because it was added when that type
                    // was set.
                    if (_ownerType != null)
                        AllNests[_ownerType].Remove(this);
                    if (!AllNests.ContainsKey(value))
                        AllNests.Add(value, new List<Nest>());
                    AllNests[value].Add(this);
                }
                else if (_ownerType != null)
                {
                    AllNests[_ownerType].Remove(this);
                }
                _ownerType = value;
            }
        }

        protected override void Start()
        {
            base.Start();
            TotalNests.Add(this);
        }

        private void OnDrawGizmos()
        {
            if (Entrance == null)
            {
                // Runs from gizmo drawing, so a missing entrance is created in the scene one unit
                // above the nest, as its child.
                Entrance = new GameObject("entrance").AddComponent<NestEntrance>();
                Entrance.transform.parent = transform;
                Entrance.transform.localPosition = Vector3.up;
            }

            Gizmos.DrawLine(Entrance.transform.position, transform.position);
            // distance is recomputed on every gizmo draw, so moving the entrance in the editor
            // updates it.
            distance = Vector3.Distance(Entrance.transform.position, transform.position);
            Gizmos.DrawSphere(transform.position, 1f + 1f*(int) Type);
        }

        #region UNET
        // ReSharper disable once UnusedMember.Local
        void UNetVersion(){}
		
        #endregion
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }

        public enum NestType
        {
            small = 1,
            medium = 2,
            large = 3
        }
    }
}
