/*
 * Schooling predator. Followers stay near the school and turn forward when they fall behind the
 * leader. Prey must be between 15% and 75% of its scale. Eating sometimes abandons meat or plays a
 * sound before the base eating logic runs.
 */
using System;
using Assets.Code.Things.Foods;
using Assets.Code.Things;
using Assets.Code.Things.SpecialFishes;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Tuna : Predator
    {
        /// <summary>
        ///     Check if isnt centr of the group and if it is try to swiim there
        /// </summary>
        protected override void StayWithGroup()
        {
            // Hunting takes priority over schooling.
            if (state == State.Killing || state == State.Eating) return;

            // The leader and leaderless schools skip this.
            if (Group.Leader == this || Group.Leader == null) return;
            bool goBack = false;
            float dist = Vector3.Distance(Position, Center());
            //Too far
            if (dist > 2f)
            {
                // More than 2 units from Center(): swim, and sprint beyond 5.
                goBack = true;
                IsSwimming = true;
                if (dist > 5f)
                {
                    IsSprinting = true;
                }
            }
            //Back
            if (!goBack && Vector3.Distance(Position, Group.Leader.Position + Group.Leader.Forward) >
                Vector3.Distance(Position, Group.Leader.Position - Group.Leader.Forward))
            {
                // Being nearer the point behind the leader than the point ahead of it counts as
                // falling back.
                goBack = true;
            }

            if (goBack)
            {
                // Turns up to 30 degrees toward one Direction past Center().
                TargetRotation = Quaternion.RotateTowards(TargetRotation,
                    Quaternion.LookRotation(Center() + Group.Direction - Position), 30);
            }
        }

        public override bool CanEatThisTing(LivingEntity thing)
        {
            bool can = base.CanEatThisTing(thing);
            // Base rules plus an exclusive size window: at Scale 4, prey must lie between 0.6 and
            // 3.
            can = can && thing.Scale < Scale*0.75f && thing.Scale > Scale*0.15f;
            return can;
        }

        /// <summary>
        ///     Tuna head is hard, sometimes drops food
        /// </summary>
        protected override void EatTarget()
        {
            if (Group != null && Group.PermanentLeader && TargetToEat is Meat)
            {
                // In a permanent-leader school, integer rolls of 91 to 99 (9 in 100) abandon meat;
                // base EatTarget still runs afterward.
                if (Random.Range(0, 100) > 90)
                {
                    StopHunting(TargetToEat);
                }
            }
            // About 3% of calls play a random sound.
            if (Random.Range(0f, 100f) > 97f)
            {
                DoRandomSound();
            }

            base.EatTarget();
        }
    }
}
