/*
 * A Placoderm subtype that adds no behavior. Serialization forwards to the base, so it behaves
 * exactly as Placoderm with its prefab settings.
 */
using UnityEngine;
using UnityEngine.Networking;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Browurag : Placoderm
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
