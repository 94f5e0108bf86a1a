/*
 * Defines a Blue subclass with a public Gold amount that defaults to 10. It otherwise inherits all
 * behavior, and its serialization overrides only forward to the base class.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Goldfish : Assets.Code.Things.SpecialFishes.Blue
    {
        public int Gold = 10;

        public Goldfish()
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
