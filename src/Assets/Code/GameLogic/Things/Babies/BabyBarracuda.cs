using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Babies
{
    /// <summary>
    /// Baby barracuda
    /// </summary>
    public class BabyBarracuda : SpecialFishes.Baby
    {
        private void UNetVersion()
        {
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            var cached_dirty = false;
            bool baseWriterResult = base.OnSerialize(writer, forceAll);
            return cached_dirty || baseWriterResult;
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
