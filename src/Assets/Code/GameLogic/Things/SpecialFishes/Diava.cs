/*
 * A predator that eats only small living prey and swims in a group. The base eat rule must pass,
 * and the prey's absolute scale must also be under 0.45. Non-leaders more than 1 unit from the
 * group center swim back, sprinting beyond 2. Steering turns toward a point ahead of Center() by
 * at most 15 degrees per call.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Assets.Code.Things.Foods;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Diava : Predator
    {
        public override bool CanEatThisTing(LivingEntity thing)
        {
            var eat = base.CanEatThisTing(thing);
            if (eat)
            {
                if (thing is LivingEntity)
                {
                    // The 0.45 limit is absolute, so a growing Diava still rejects prey at 0.5.
                    if (thing.Scale < 0.45f)
                        return eat;
                    return false;
                }
                return eat;
            }
            return false;
        }

        protected override void StayWithGroup()
        {
            if (Group.Leader == this)
                return;
            bool goBack = false;
            // Distance is measured from Group.Center, while the behind check and heading below use
            // Center().
            float distance = Vector3.Distance(Position, Group.Center);

            if (distance > 1f)
            {
                goBack = true;
                IsSwimming = true;
                if (distance > 2f)
                    IsSprinting = true;
                
            }

            if (!goBack && Vector3.Distance(Position, Center() + Group.Direction) > Vector3.Distance(Position, Center() - Group.Direction))
                goBack = true;

            if (goBack)
            {
                // The 15-degree cap makes regrouping turns slow.
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Center() + Group.Direction - Position), 15f);
            }
        }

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
}
