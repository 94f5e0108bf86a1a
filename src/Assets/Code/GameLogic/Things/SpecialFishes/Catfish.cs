/*
 * A predator with a narrow prey band and a broader fear rule. It only eats other types sized
 * between half and 70% of its scale. On top of the base fear test, it flees any predator whose
 * absolute scale exceeds 0.7.
 */
using UnityEngine;
using UnityEngine.Networking;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Catfish : Predator
    {
        public override bool CanEatThisTing(LivingEntity thing)
        {
            // Both bounds are exclusive: at Scale 2 it eats only things sized strictly between 1.0
            // and 1.4.
            return thing != null && thing.GetType() != GetType() && thing.Scale < Scale * 0.7f && thing.Scale > Scale * 0.5f;
        }

        public override bool ShouldGetScared(LivingEntity other)
        {
            // The 0.7 is an absolute size, not relative to this fish, so even a large catfish
            // flees such predators.
            return base.ShouldGetScared(other) || (other is Predator && other.Scale > 0.7f); 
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
