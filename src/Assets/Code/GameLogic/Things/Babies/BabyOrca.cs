/*
 * Extends Baby with air breathing. Start caches the AirBreathing component after the base setup,
 * and a random movement step can point the orca steeply upward when its oxygen runs low. The
 * serialize overrides add nothing to the base network state.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Code.GameLogic.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.Babies
{
    /// <summary>
    /// Baby orca
    /// </summary>
    public class BabyOrca : SpecialFishes.Baby
    {

        /// <summary>
        /// Reference to the orca's breathing
        /// </summary>
        public AirBreathing breathing;

        /// <summary>
        /// Basic Start
        /// </summary>
        protected override void Start()
        {
            base.Start();
            breathing = this.GetComponent<AirBreathing>();
        }

        /// <summary>
        /// Random movement
        /// </summary>
        /// <param name="ACTION"></param>
        protected override void RandomMovement(float ACTION = 1f)
        {
            base.RandomMovement(ACTION);
            // Without an AirBreathing component, the orca moves like any other baby.
            if (breathing == null)
                return;
            // The oxygen check runs only when Chance(10) passes, and the current yaw is kept so
            // the orca keeps its heading.
            if (Chance(10))
            {
                var euler = this.TargetRotation.eulerAngles;
                if (breathing.Oxygen < 0.3f)
                {
                    // In Unity's Euler convention, a pitch of -80 points the nose almost straight
                    // up toward the surface. Roll is cleared.
                    this.TargetRotation = Quaternion.Euler(-80, euler.y, 0);
                }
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
