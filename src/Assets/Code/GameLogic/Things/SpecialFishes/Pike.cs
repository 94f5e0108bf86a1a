/*
 * Predator that keeps all base behaviour; its network serialization passes straight through to the
 * base class.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
	public class Pike : Predator
	{
		#region UNetVersion

		private void UNetVersion() {}

		public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
			return base.OnSerialize(writer, forceAll);
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState) {
			base.OnDeserialize(reader, initialState);
		}

		#endregion
	}
}
