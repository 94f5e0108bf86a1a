/*
 * A Blue subtype with an empty constructor and no added behavior. Serialization forwards to Blue,
 * so it inherits Blue's schooling unchanged.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Assets.Code.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Dory : Blue
    {
        public Dory()
        {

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
