/*
 * A fish that occasionally picks a visible living entity of at least minFishSize as its target.
 * Each call has a 5% chance to search, which needs a Branch. The scan walks Branch.ObjectsVisible
 * but may abort at any step, so earlier entries are favoured.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace Assets.Code.Things.SpecialFishes
{
	public class BigBoss : Fish
    {
        /// <summary>
        /// Targets smaller than this are skipped.
        /// </summary>
        public float minFishSize = 1f;

        protected override void FindTargetToEat()
        {
            if (TargetToEat == null && Random.Range(0f,100f) > 95f && Branch != null)
            {
                foreach (ActiveThing newTarget in Branch.ObjectsVisible)
                {
                    // Each step has a 10% chance to end the whole scan, so a deep entry is rarely
                    // reached.
                    if (Random.Range(0f, 100f) > 90f)
                        break;
                    if (newTarget != null && newTarget != this && newTarget is LivingEntity)
                    {
                        LivingEntity entity = newTarget as LivingEntity;
                        if (entity.Scale < minFishSize)
                            continue;
                        // The target is assigned directly and the scan stops at the first match.
                        TargetToEat = newTarget;
                        break;
                    }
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
