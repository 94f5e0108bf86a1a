/*
 * A predator with jerky roaming, replacing the base movement entirely. At a rate scaled by
 * Activity it starts swimming, sometimes backwards while seeking food. It nudges yaw toward a
 * random heading mixed with home and often levels to a fixed 15-degree pitch. After eating it
 * always faces its motion forward again.
 */
using UnityEngine;
using UnityEngine.Networking;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Bonrex : Predator
    {
        protected override void RandomMovement(float ACTION = 1)
        {
            // The chance scales with Activity: Activity 2 gives a 10% chance per call.
            if (Chance(5f * Activity))
            {
                IsSwimming = true;
                // It only backs up while seeking food, and then only 20% of the time.
                if (Chance(20f) && state == State.SeekingFood)
                    GoVector = Vector3.back;
                else
                    GoVector = Vector3.forward;
            }
            if (Chance(40f))
            {
                var angle = TargetRotation.eulerAngles;
                // Pitch jitter is only ±2 degrees, so this mainly turns the yaw.
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(angle.x + UnityEngine.Random.Range(-2f, 2f), angle.y + UnityEngine.Random.Range(-30f, 30f), angle.z)), Quaternion.LookRotation(Home - Position + Vector3.forward), 0.3f - RoamStrenght), 0.5f);
            }
            if (Chance(30f))
            {
                if (state == State.SeekingFood || state == State.Idle)
                {
                    var angle = TargetRotation.eulerAngles;
                    // This can override the blend just above in the same call, forcing pitch 15
                    // and zero roll while keeping the yaw.
                    TargetRotation = Quaternion.Euler(new Vector3(15, angle.y, 0));
                }
            }
        }

        protected override void EatTarget()
        {
            base.EatTarget();
            // Resets GoVector so a backward swim chosen during roaming doesn't persist after a
            // meal.
            GoVector = Vector3.forward;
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
