/*
 * Bleed keeps a charge in the entity's PassiveValue, which grows each fixed step. A hit on a
 * living target spends the whole charge by starting a coroutine on the map that deals damage over
 * time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Maps;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Bleed : Passive 
	{
		public Bleed()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			base.Apply (e);
			e.OnDealDamage += (thing, f, dd) =>
			{
				if (thing is LivingEntity)
				{
					// The whole charge is spent. The handler's f argument times the charge becomes
					// the poison total, so f of 10 at charge 1.2 queues 12 damage.
					if (e.PassiveValue > 0.95f)
					{
						var passive = e.PassiveValue;
						e.PassiveValue = 0;
						Map.Instance.StartCoroutine(Poision((thing as LivingEntity), 3f, e, f*passive, 5));
					}
				}
			};
			e.OnFixedUpdate += (f) =>
			{
				e.PassiveValue += f/5;
			};
		}

		IEnumerator Poision(LivingEntity thing, float duration, LivingEntity livingEntity, float damage, int ticks = 5)
		{
			// Splits the damage into equal ticks: with duration 3 and 5 ticks, one fifth of the
			// total lands every 0.6 s. A tick is skipped, not delayed, if either entity is gone or
			// the target is dead.
			for (int i = 0; i < ticks; i++) 
			{
				yield return new WaitForSeconds(duration/ticks);
				if (thing != null && livingEntity != null && !thing.Dead)
				{
					livingEntity.DealDamage(thing, damage/ticks, LivingEntity.DamageType.Normal);
				}
			}
		}
	}
}
