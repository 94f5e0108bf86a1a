/*
 * Overrides the crab walk force so that mostly sideways movement pushes harder and advances the
 * legs faster.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class ColosalCrab : Crab
    {
        protected override void AddWalkForce()
        {
            float power = 0.8f*CurrentSpeed;
            // Example: CurrentSpeed 1 with GoVector.x of 1 gives power 2, advancing LegTime by 2
            // and pushing with GoVector times 1; forward movement gets power 0.8.
            if(Mathf.Abs(GoVector.x)>0.9)
            {
                power *= 2.5f;
            }
            LegTime += power;
            rigidbody.AddRelativeForce(GoVector*power/2, ForceMode.Acceleration);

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
