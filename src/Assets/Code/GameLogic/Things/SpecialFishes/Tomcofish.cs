/*
 * Blue variant that is never hungry and stops roaming once it rests on the ground.
 */
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Things.SpecialFishes;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Tomcofish : Blue
    {
        private bool isGrounded;

        protected override void RandomMovement(float ACTION = 1f)
        {
            if (Chance(10))
            {
                // The ground check runs only on a Chance(10) roll, with a ray of 0.4*Scale;
                // otherwise the cached result is reused.
                isGrounded = Physics.Raycast(Position, Vector3.down, 0.4f*Scale, layerMask);
            }

            if (!isGrounded)
            {
                base.RandomMovement(ACTION);
            }
            else if (Chance(10))
            {
                // When grounded, it occasionally stops swimming instead of roaming.
                IsSwimming = false;
            }
        }

        public override bool IsHungry {
            get { return false; }
        }
    }
}
