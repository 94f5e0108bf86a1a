/*
 * Declares a networked ActiveThing tagged with one of four decoration kinds, and a helper that
 * keeps pulling a Rigidbody downward.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Maps;
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class ChristmasDecoration : ActiveThing
    {
        public enum DecorType
        {
            Ball,Star,Bell,HeadStar
        }
        public DecorType DecorationType;

        private void UNetVersion()
        {
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }

    public class ChristmasDecorationPosition : MonoBehaviour
    {
        /// <summary>
        /// Looked up in Start, which replaces any value assigned in the Inspector.
        /// </summary>
        public Rigidbody r;
        private void Start()
        {
            r = GetComponent<Rigidbody>();
        }
        private void FixedUpdate()
        {
            // Applies a constant 0.5 downward force each physics step in ForceMode.Force, so the
            // resulting acceleration shrinks as the body's mass grows.
            r.AddForce(Vector3.down * 0.5f);
        }
    }
   
}
