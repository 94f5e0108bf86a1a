/*
 * Red crabs, which also hunt small living creatures, and a king variant that gathers other red
 * crabs into a group it leads. When the king deals or takes damage, the whole group is sent after
 * the other party. Confront is where ungrouped red crabs are recruited.
 */
using System;
using Assets.Code.Generic;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.Maps;
using Assets.Code.Things;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class RedCrab : Crab
    {
        /// <summary>
        /// Used only when the base search found no target. It takes the first thing in view that is
        /// living, smaller than 70% of this crab's scale, not a RedCrab and not Food. For example,
        /// at Scale 2 only things below 1.4 qualify.
        /// </summary>
        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();

            if(TargetToEat == null)
            if (View != null)
            {
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    ActiveThing thing = View.thingsIn[i];
                    if (thing is LivingEntity && thing.Scale < Scale * 0.7f && !(thing is RedCrab) && !(thing is Food))
                    {
                        TargetToEat = thing;
                        break;
                    }
                }
            }
        }
    }

    public class RedKingCrab : RedCrab
    {
        public override void DealDamage(ActiveThing thing, float damage, DamageType type)
        {
            base.DealDamage(thing, damage, type);
            HelpFriendsPls(thing);
        }

        public override void TakeDamage(float damage, LivingEntity Attacker, DamageType type)
        {
            base.TakeDamage(damage, Attacker, type);
            HelpFriendsPls(Attacker);
        }

        /// <summary>
        /// Bosses are never targeted. A member is skipped if it is null, controlled externally, or
        /// already killing something that is not Food, so a member busy eating is pulled into the
        /// fight.
        /// </summary>
        protected override void HelpFriendsPls(ActiveThing Attacker)
        {
            if (Group != null)
            {
                if (Attacker is LivingEntity && (Attacker as LivingEntity).IsBoss)
                {
                    return;
                }
                foreach (LivingEntity friend in Group.LivingEntityes)
                {
                    if (friend == null ||
                        (friend.state == State.Killing && !(friend.TargetToEat is Food) || friend.IsContolledExternaly))
                        continue;

                    friend.state = State.Killing;
                    friend.TargetToEat = Attacker;
                }
            }
        }

        /// <summary>
        /// An ungrouped red crab joins this king's group. If the king has none, a new group is
        /// created with the king as permanent leader and low density.
        /// </summary>
        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            if (other is RedCrab)
            {
                var redcrab = other as RedCrab;
                if (redcrab.Group == null)
                {
                    if (Group == null)
                    {
                        LivingEntityGroup.CreateGroup(redcrab, this);
                        Group.PermanentLeader = true;
                        Group.DensityIntensity = 0.1f;
                        Group.Leader = this;
                    }
                    else
                    {
                        Group.AddLivingEntity(redcrab);
                    }
                }
            }
        }
    }
}
