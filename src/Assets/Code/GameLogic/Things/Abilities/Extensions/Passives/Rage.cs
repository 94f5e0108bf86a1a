/*
 * Rage adds 0.2 charge for each hit on a living target and each hit taken, and decays it by f/10
 * each fixed step. It scales damage and attack speed from their values captured at Apply.
 */
using UnityEngine;


namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Rage : Passive 
	{
		public Rage()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			base.Apply (e);
			
			var baseDamage = e.DamageStat;
			var baseAttackSpeed = e.AttackSpeed;
			
			e.OnDealDamage += (thing, f, dd) =>
			{
				if (thing is LivingEntity)
				{
					e.PassiveValue += 0.2f;
				}
			};
			
			e.OnTakeDamage += (f, thing, dd) =>
			{
				e.PassiveValue += 0.2f;
			};
			
			e.OnFixedUpdate += (f) =>
			{
				// At charge 1, damage is 2.5 times base and attack speed doubles.
				e.DamageStat = baseDamage + baseDamage * e.PassiveValue * 1.5f;
				e.AttackSpeed = baseAttackSpeed + baseAttackSpeed * e.PassiveValue;
				e.PassiveValue -= f/10;
			};
		}
	}
}
