/*
 * Defines a shark that, on top of the inherited encounter logic, hunts smaller living creatures
 * and steers its velocity along its heading. Its serialization overrides only forward to the base
 * class.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class GhostShark : Shark
    {
        public GhostShark()
            : base()
        {
        }

        public override void Confront(ActiveThing other)
        {
            base.Confront(other);

            // After the inherited reaction, any living creature that is strictly smaller and not
            // another GhostShark becomes prey. Equal scale does not qualify.
            if (other is LivingEntity && !(other is GhostShark) && other.Scale < this.Scale)
                this.StartHunting(other);
        }

        protected override void RedirectVelocity()
        {
            // A negative GoVector.z pulls velocity toward a unit backward vector. Otherwise the
            // speed is kept and only the direction bends toward forward, five times faster.
            if (this.GoVector.z < 0)
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, -transform.forward, Time.fixedDeltaTime);
            else
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, transform.forward * rigidbody.velocity.magnitude, Time.fixedDeltaTime * 5f);
        }
        #region UNET Serialization/Deserialization

        void UNetVersion()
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
        #endregion
    }
}
