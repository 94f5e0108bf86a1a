/*
 * Defines a Shark subclass with no behavior of its own. The constructor and both serialization
 * overrides only forward to the base class, so it exists as a distinct type.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class HammerheadShark : Shark
    {
        public HammerheadShark()
            : base()
        {
        }
        #region UNET Serialization/Deserialization

        void UNetVersion()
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
        #endregion
    }
}
