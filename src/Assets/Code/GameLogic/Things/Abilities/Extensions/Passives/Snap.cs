/*
 * Snap adds f/10 charge each fixed step and resets it when damage is dealt. It adds baseDamage
 * times the charge times MaxBonusDamage on top of base damage.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Snap : Passive 
	{
	    public float MaxBonusDamage = 1;
		public Snap()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			base.Apply (e);
		    var baseDamage = e.DamageStat;
			var baseAttackSpeed = e.AttackSpeed;
			e.OnDealDamage += (thing, f, dd) =>
			{
				e.PassiveValue = 0;
			};
			
			e.OnFixedUpdate += (f) =>
			{
				e.PassiveValue += f/10; //10 сек на заряд
			    // With MaxBonusDamage at 1, a charge of 1 doubles base damage.
			    e.DamageStat = baseDamage + baseDamage*e.PassiveValue*MaxBonusDamage;
			};
		}
	}
}
