/*
 * Defines the baby browurag as a plain subclass of Baby. Its UNet serialize and deserialize
 * overrides only pass through to Baby, so nothing here adds behaviour or networked state.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Babies
{
    /// <summary>
    /// Baby browurag
    /// </summary>
    public class BabyBrowurag : SpecialFishes.Baby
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
