/*
 * Blue variant whose followers steer back toward the school's center and travel direction.
 */
using UnityEngine;
using Assets.Code.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Trout : Blue
    {
        /// <summary>
        ///     Try to stick with group when there is more than one Float.
        /// </summary>
        protected override void StayWithGroup()
        {
            // The leader steers itself.
            if (Group.Leader == this) return;
            bool goBack = false;
            float dist = Vector3.Distance(Position, Group.Center);
            //Too far
            if (dist > 1f)
            {
                // More than 1 unit from Group.Center: swim back, and sprint beyond 2 units.
                goBack = true;
                IsSwimming = true;
                if (dist > 2f)
                {
                    IsSprinting = true;
                }
            }
            //Back
            if (!goBack && Vector3.Distance(Position, Group.Center + Group.Direction) >
                Vector3.Distance(Position, Group.Center - Group.Direction))
            {
                // Being closer to the point behind the center than to the point ahead of it counts
                // as lagging.
                goBack = true;
            }

            if (goBack)
            {
                // Turns up to 15 degrees toward the point one Direction ahead of the center.
                TargetRotation = Quaternion.RotateTowards(TargetRotation,
                    Quaternion.LookRotation(Group.Center + Group.Direction - Position), 15);
            }
        }
    }
}
