/*
 * Bloodthirst adds 0.4 charge per hit and drains it each fixed step. The charge is added straight
 * onto the entity's base damage every step, and a high charge adds a lunge toward the target with
 * a random spin.
 */
using UnityEngine;
using System;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Bloodthirst : Passive
	{
		public Bloodthirst()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			base.Apply (e);
			// Captured once at Apply. DamageStat is rebuilt from it every step, so other changes
			// to DamageStat are overwritten.
			var baseDamage = e.DamageStat;	
			e.OnDealDamage += (thing, f, dd) =>
			{
				e.PassiveValue += 0.4f;

				if (e.PassiveValue >= 0.9f)
				{
					var diff = thing.Position - e.Position;
					e.rigidbody.AddForce(diff.normalized * 5 * e.Scale, ForceMode.VelocityChange);
					e.rigidbody.AddRelativeTorque(0, UnityEngine.Random.Range(-500, 500), 0, ForceMode.VelocityChange);
				}
			};
			e.OnFixedUpdate += (f) =>
			{
				e.PassiveValue -= f/5;

				// Range(0, 100) returns 0–99, so only 96–99 pass. Above half charge and with
				// RigidControll set, that is about a 4% chance per step to deal 30% of scale
				// damage to BittenInto.
				if (e.PassiveValue > 0.5f && e.RigidControll && UnityEngine.Random.Range(0, 100) > 95)
				{
					var dd = LivingEntity.CalculateDamage(e.Scale) * 0.3f;	
					e.DealDamage(e.BittenInto, dd, LivingEntity.DamageType.Normal);
				}
				
				e.DamageStat = baseDamage + e.PassiveValue;
			}
			;
		}
	}
}
