/*
 * A fish that catches targets with a two-phase leap. In Positioning it swims, damps speed above y
 * = 20, and below y = 10 faces away from the target and downward. Once below y = -10 it switches
 * to Cathing. In Cathing it aims at a point 2 units above the target and sprints while below y =
 * 10, returning to Positioning above that. A blocked ray sometimes drops the target, and a rare
 * roll gives up. Without a target it closes its mouth and roams with its own simple random
 * movement.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Assets.Code.Things;

namespace Assets.Code.Things.SpecialFishes
{
    public class Flyfish : Fish
    {
        /// <summary>
        /// Starts as Positioning, the first enum value. It is not reset when the target is cleared,
        /// so a new target can begin in Cathing.
        /// </summary>
        eatState EatState;
        public enum eatState { Positioning, Cathing }
        protected override void EatTarget()
        {
            if (TargetToEat != null)
            {
                // The aim point sits 2 units above the target.
                var dir = (TargetToEat.Position + Vector3.up * 2f) - Position;
                var distance = dir.magnitude;
                RaycastHit hit;

                switch (EatState)
                {
                    case eatState.Positioning:
                        IsSwimming = true;
                        if (Position.y > 20f)
                        {
                            // This removes 2% of velocity per call while high up.
                            rigidbody.velocity *= 0.98f;
                        }
                        if (Position.y < 10f)
                            TargetRotation = Quaternion.LookRotation(-dir + Vector3.down, Vector3.up);
                        if (Position.y < -10f)
                            EatState = eatState.Cathing;
                        break;
                    case eatState.Cathing:
                        // The integer roll gives a 9% chance to test line of sight with layer mask
                        // 256. A hit drops the target.
                        if (Random.Range(0, 100) > 90f && Physics.Raycast(new Ray(Position, dir.normalized), out hit, distance, 256))
                        {
                            TargetToEat = null; return;
                        }
                        IsSwimming = true;
                        if (Position.y < 10f)
                        {
                            TargetRotation = Quaternion.LookRotation(dir, Vector3.up);
                            IsSprinting = true;
                        }
                        else
                        {
                            EatState = eatState.Positioning;
                        }
                        // A 0.5% chance per call to give up, ending the sprint as well.
                        if (Random.Range(0f, 100f) > 99.5f)
                        {
                            IsSprinting = false;
                            TargetToEat = null;
                        }
                        break;
                }
            }
            else
            {
                OpenMouth = false;
                IsSprinting = false;
                RandomMovement();
            }
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            // Each roll is a 10% chance. RandomMovement replaces the base behaviour entirely.
            if (Random.Range(0f, 100f) > 90f)
                IsSwimming = true;
            if (Random.Range(0f, 100f) > 90f)
            {
                var angle = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(angle.x + UnityEngine.Random.Range(-30f, 30f), angle.y + UnityEngine.Random.Range(-30f, 30f), angle.z)), 0.5f);
            }
            // A freshly started swim can be cancelled again in the same call.
            if (IsSwimming && Random.Range(0f, 100f) > 90f)
                IsSwimming = false;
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
