/*
 * Defines a predator whose random wandering adds a depth-dependent turn on top of the inherited
 * movement.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Ichthyosaurus : Predator
    {
        public Ichthyosaurus()
            : base()
        {
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            base.RandomMovement(ACTION);

            // When Chance(30) passes below y = -10, the target is blended halfway toward a mix of
            // two headings: a random turn with a mostly upward pitch and yaw jitter, and a heading
            // toward Home. The Home heading is weighted by 0.3 minus RoamStrenght, so it has no
            // pull once RoamStrenght reaches 0.3.
            if (Chance(30))
            {
                Vector3 rotVect = TargetRotation.eulerAngles;

                if (Position.y < -10f)
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(rotVect.x + UnityEngine.Random.Range(-25f, 2f), rotVect.y + UnityEngine.Random.Range(-30f, 30f), rotVect.z)), Quaternion.LookRotation(Home - Position + Vector3.forward), 0.3f - RoamStrenght), 0.5f);
            }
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
