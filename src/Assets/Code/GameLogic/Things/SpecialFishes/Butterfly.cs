/*
 * A Dory subtype with no behavior of its own. Both serialization directions defer to Dory, so it
 * inherits Blue's schooling through Dory unchanged.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Butterfly : Dory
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
