/*
 * Raptor is a pack predator that keeps formation behind its group leader and drops hunts that pull
 * it away. StayWithGroup runs only on about 30% of calls and never while hunting. It steers
 * towards the group centre plus direction when the raptor drifts off or falls behind the leader.
 * EatTarget adds meat and straggler checks before Predator's own.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Things.Foods;
using UnityEngine;

namespace Assets.Code.Things.SpecialFishes
{
    public class Raptor : Predator
    {
        protected override void StayWithGroup()
        {
            // Random.Range(0, 100) yields 0–99, so values 0–69 (70 of 100) skip the call.
            if (Random.Range(0, 100) < 70)
            {
                return;
            }

            if (state == State.Killing || state == State.SeekingFood)
            {
                return;
            }

            if (Group.Leader == this || Group.Leader == null)
            {
                return;
            }

            bool goBack = false;

            float distance = Vector3.Distance(Position, Group.Center);

            // Beyond 2 units from the centre, the raptor swims back; beyond 5 units, it also
            // sprints; within 2 units, it stops swimming.
            if (distance > 2)
            {
                goBack = true;
                IsSwimming = true;
                if (distance > 5)
                {
                    IsSprinting = true;
                }
            }
            else
            {
                IsSwimming = false;
            }

            // Being nearer the point behind the leader than the point ahead means the raptor
            // trails the leader, so it also heads back.
            if (!goBack && Vector3.Distance(Position, Group.Leader.Position + Group.Leader.Forward) > Vector3.Distance(Position, Group.Leader.Position - Group.Leader.Forward))
            {
                goBack = true;
            }

            if (goBack)
            {
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation((Group.Center + Group.Direction) - Position), 30f);
            }
        }

        protected override void EatTarget()
        {
            // In groups with a permanent leader, meat targets are dropped when Chance(10) passes.
            if (Group != null && Group.PermanentLeader && TargetToEat is Meat && Chance(10))
            {
                StopHunting(TargetToEat);
            }

            // Repeats the straggler check, and base.EatTarget runs Predator's same check again, so
            // stragglers get two chances to drop the hunt.
            if (Chance(10) && Group != null && Group.Leader != null && Group.Leader != this && Vector3.Distance(Position, Group.Leader.Position) > 5)
            {
                StopHunting(TargetToEat);
            }
            base.EatTarget();
        }
    }
}
