/*
 * A Catfish subtype that adds nothing. Serialization defers to the base, so it keeps Catfish's
 * prey band and fear rule.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class ClownTrigger : Catfish
    {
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
