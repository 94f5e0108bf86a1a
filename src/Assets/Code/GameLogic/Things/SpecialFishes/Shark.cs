/*
 * Shark refines Predator with gliding, faster turning while hunting and its own attack approach.
 * EatTarget steers by TargetRotation, IsSwimming and IsSprinting. It picks between a consume cast
 * and a damage cast, and may drop the hunt on a blocked view or, when the target is the player, on
 * a difficulty-based chance. GetAttackPosition returns offsets from the shark, and EatTarget uses
 * these both for aiming and for distance.
 */
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Shark : Predator
    {
        protected override void OnAttemptToSwim()
        {
            base.OnAttemptToSwim();

            if (!IsSwimming)
            {
                // Even when not swimming, a small forward acceleration keeps the shark gliding:
                // 0.1 × 500 = 50 × FixedDeltaTime, reduced by Slow.
                rigidbody.AddRelativeForce(Vector3.forward * 0.1f * FixedDeltaTime() * 500f * (1 - Slow), ForceMode.Acceleration);
            }
        }

        protected override void RotateToTargetFree()
        {
            base.RotateToTargetFree();

            if (state == State.Killing || state == State.SeekingFood)
            {
                // An extra turn towards TargetRotation at a rate of 2·dt ÷ clamp(scale², 0.5, 3).
                // Scale 0.5 gives 4·dt, while scale 2 gives 2/3·dt, so big sharks turn slower.
                rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime * 2 / Mathf.Clamp(_scale * _scale, 0.5f, 3)));
            }
        }


        protected override void RandomMovement(float ACTION = 1)
        {
            base.RandomMovement(ACTION);

            if (Chance(30))
            {
                IsSwimming = false;
            }
        }

        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();

            // Bumph targets are discarded, and the same View scan as in Predator runs again.
            if (TargetToEat is Foods.Bumph)
            {
                TargetToEat = null;
            }

            if (TargetToEat == null)
            {
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    LivingEntity prey = View.thingsIn[i] as LivingEntity;
                    if (CanEatThisTing(prey))
                    {
                        StartHunting(prey);
                        break;
                    }
                }
            }
        }

        #region EAT

        protected override void EatTarget()
        {
            if (TargetToEat != null)
            {
                // Sprinting is toggled on and off at random while a target exists.
                if (Chance(5))
                {
                    IsSprinting = true;
                }

                if (Chance(5))
                {
                    IsSprinting = false;
                }

                Vector3 toTarget = TargetToEat.Position - Position;


                if (TargetToEat is LivingEntity && !(TargetToEat as LivingEntity).Dead)
                {
                    // Live living targets are aimed through GetAttackPosition, which already
                    // returns an offset, so toTarget stays relative.
                    toTarget = GetAttackPosition(0, TargetToEat);
                }
                float distance = toTarget.magnitude;

                if (PlayerController.Instance != null && PlayerController.Instance.CurrentLivingEntity == TargetToEat)
                {
                    // Normal and every lower difficulty have a 5% chance per call to let the player
                    // escape, Hard a 3% chance.
                    if (Gameplay.Instance.Difficulty <= Gameplay.Difficult.Normal)
                    {
                        if (Chance(5))
                        {
                            StopHunting(TargetToEat);
                            return;
                        }
                    }
                    else if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Hard)
                    {
                        if (Chance(3))
                        {
                            StopHunting(TargetToEat);
                            return;
                        }
                    }
                }

                Food food = TargetToEat as Food;

                // When Chance(10) passes, the line of sight is rechecked, and any obstacle ends
                // the hunt.
                if (Chance(10) && Physics.Raycast(new Ray(Position, toTarget.normalized), out var hit, distance, layerMask))
                {
                    StopHunting(TargetToEat);
                    return;
                }

                float angle = Vector3.Angle(Forward, toTarget);

                bool direct = true;

                // A non-food target larger than 0.66 × this scale and farther than twice its own
                // scale is approached from behind. The angle then compares the two headings, and
                // direct = false blocks sprinting.
                if (food == null && TargetToEat.Scale > Scale * 0.66f && distance > TargetToEat.Scale * 2)
                {
                    toTarget = GetAttackPosition(2f, TargetToEat);
                    angle = Vector3.Angle(Forward, TargetToEat.Forward);
                    direct = false;
                }

                TargetRotation = Quaternion.LookRotation(toTarget, Vector3.up);

                // Only swims forward while the target lies within 90° of the heading.
                IsSwimming = angle < 90;

                // Attack logic starts once within 15° of the aim or closer than 1.5 × Scale.
                if (angle < 15f || distance < Scale * 1.5f)
                {
                    if (Energy > 0.5f)
                    {
                        if (direct)
                        {
                            IsSprinting = true;
                        }
                    }

                    if (!direct)
                    {
                        IsSprinting = false;
                    }

                    // Bites reach 5 × Scale, while food is engaged at any distance.
                    if (distance <= 5f * Scale || food != null)
                    {
                        if (BittenInto == null || food != null)
                        {
                            // With no active Action, small targets, PassiveFloaters and suckable
                            // food (mode-dependent flag) are consumed whole; anything else gets
                            // the damage cast.
                            if (Action == null || !Action.gameObject.activeSelf)
                            {
                                if (TargetToEat.Scale < Scale * EAT_SCALE * EatModifier || TargetToEat is PassiveFloater ||
                                        (food != null && (Gameplay.Instance.GameMode == Gameplay.Mode.Survival ? food.CanBeSuckedInSurvival : food.CanBeSuckedIn)))
                                {
                                    Cast(DamageAction, false);
                                    Cast(ConsumeAction, true);
                                }
                                else
                                {
                                    Cast(DamageAction, true);
                                    Cast(ConsumeAction, false);
                                }
                            }
                            else
                            {
                                // While an Action is active and the target is already inside
                                // _eater, both casts are switched off.
                                if (_eater.thingsIn.Contains(TargetToEat))
                                {
                                    Cast(DamageAction, false);
                                    Cast(ConsumeAction, false);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a target, the damage cast is cancelled and the shark wanders.
                Cast(DamageAction, false);
                RandomMovement(1);
            }
        }

        /// <summary>
        /// Returns an offset from this position, not a world point; distanceBehind above 0.1 picks a point
        /// behind the target.
        /// </summary>
        protected virtual Vector3 GetAttackPosition(float distanceBehind, ActiveThing targetToEat)
        {
            // Lobsters and crabs are approached from below, and placoderms from behind, whatever
            // distanceBehind is.
            if (targetToEat is Lobster || targetToEat is Crabs.Crab)
            {
                return BezierTest.GetAttackPoint(transform, targetToEat.transform, Vector3.down, 0.3f, 180f, 1, 10) - Position;
            }

            if (targetToEat is Placoderm)
            {
                return BezierTest.GetAttackPoint(transform, targetToEat.transform, Vector3.back, 0.3f, 180f, 1, 10) - Position;
            }

            if (distanceBehind > 0.1f)
            {
                return BezierTest.GetAttackPoint(transform, targetToEat.transform, Vector3.back, 0.3f, 180f, 1, 10) - Position;
            }

            return targetToEat.Position - Position;
        }

        #endregion EAT
    }
}
