/*
 * A Shark subtype that adds no behavior of its own. Its serialization defers entirely to Shark, so
 * it acts exactly as its parent with its prefab's data.
 */
using UnityEngine;
using UnityEngine.Networking;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class BlacktipShark : Shark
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
