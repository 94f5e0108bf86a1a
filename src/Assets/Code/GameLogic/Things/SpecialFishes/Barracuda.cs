/*
 * A schooling predator with tight group cohesion that sometimes abandons a meal. A non-leader more
 * than 1 unit from the group center swims back and sprints beyond 2 units. It also turns back when
 * it sits on the trailing side of the center relative to the group direction. While eating it may
 * drop its target at random, depending on the group's leader.
 */
using UnityEngine;
using UnityEngine.Networking;
using Assets.Code.Things;
using Assets.Code.Things.Foods;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Barracuda : Predator
    {
        protected override void StayWithGroup()
        {
            // Group is dereferenced without a null check, so this relies on the fish belonging to
            // a group. The leader never corrects itself.
            if (Group.Leader == this)
                return;
            bool goBack = false;
            float distance = Vector3.Distance(Position, Group.Center);

            if (distance > 1f)
            {
                goBack = true;
                IsSwimming = true;
                if (distance > 2f)
                    IsSprinting = true;               
            }

            // Being nearer the point behind the center than the point ahead means the fish trails
            // the group.
            if (!goBack && Vector3.Distance(Position, Group.Center + Group.Direction) > Vector3.Distance(Position, Group.Center - Group.Direction))
                goBack = true;

            if (goBack)
            {
                // A 0.9 lerp snaps almost fully toward a point one Direction ahead of the center.
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Group.Center + Group.Direction - Position), 0.9f);
            }
        }

        protected override void EatTarget()
        {
            // Both drop checks can fire in one call, and base.EatTarget still runs afterwards
            // either way.
            if (Group != null && Group.PermanentLeader && TargetToEat is Meat && Chance(10f))
                StopHunting(TargetToEat);
            // There is a 10% chance of giving up when more than 5 units from a leader other than
            // itself.
            if (Chance(10f) && Group != null && Group.Leader != null && Group.Leader != this && Vector3.Distance(Position, Group.Leader.Position) > 5f)
                StopHunting(TargetToEat);
            base.EatTarget();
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
