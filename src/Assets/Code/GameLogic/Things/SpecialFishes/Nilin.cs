/*
 * Predator that strikes back after taking damage: it hunts the attacker if its own health is above
 * a third of its maximum, it is not escaping, and the attacker is at most half its scale and has
 * less health.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
	public class Nilin : Predator
	{
		public override void TakeDamage(float damage, LivingEntity Attacker, DamageType type)
		{
			base.TakeDamage(damage, Attacker, type);
			if (Health > MaxHealth / 3 && state != State.Escaping && Attacker.Scale <= Scale / 2 && Attacker.Health < Health)
			{
				StartHunting(Attacker);
			}
		}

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
