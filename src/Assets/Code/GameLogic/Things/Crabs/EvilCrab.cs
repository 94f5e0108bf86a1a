/*
 * An aggressive crab: when the base search finds no target, it picks the first creature in view
 * that is a LivingEntity under 1.5 times its own scale and is neither Food nor an EvilCrab. That
 * exclusion also spares EvilKingCrab.
 */
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class EvilCrab : Crab
    {
        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();
            if (TargetToEat == null && View != null)
            {
                // The scan follows View.thingsIn order, so the earliest listed match wins.
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    ActiveThing thing = View.thingsIn[i];

                    if (thing is LivingEntity && thing.Scale < Scale * 1.5f && !(thing is EvilCrab) &&
                        !(thing is Food))
                    {
                        TargetToEat = thing;
                        return;
                    }
                }
            }
        }
        
#region Unity calls
        void UNetVersion()
        {
            // 0 bytes
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
        #endregion
    }
}
