/*
 * OxygenBuff scales movement, attack speed and damage with the AirBreathing oxygen level every
 * frame, but only for the locally controlled entity. It also eases PassiveValue toward that oxygen
 * level.
 */
using UnityEngine;
using Assets.Code.GameLogic.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class OxygenBuff : Passive 
	{
		public OxygenBuff()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			base.Apply (e);
			var breathing = e.GetComponent<AirBreathing>();
			// An entity without AirBreathing gets no handler and no effect.
			if (breathing == null)
			{
				return;
			}
			
			var baseMovem = e.MovemSpeed;
			var baseAttackSpeed = e.AttackSpeed;
			var baseDamage = e.DamageStat;
			
			e.OnUpdate += (f, entity) =>
			{
				if (!e.IsMyPlayer) return;
				e.PassiveValue = Mathf.MoveTowards(e.PassiveValue, breathing.Oxygen, Time.deltaTime);
				e.MovemSpeed = Mathf.Lerp(baseMovem * 0.75f, baseMovem * 1.5f, breathing.Oxygen);
				e.AttackSpeed = Mathf.Lerp(baseAttackSpeed * 0.75f, baseAttackSpeed * 1.5f, breathing.Oxygen);
				// Oxygen feeds Lerp directly and is clamped to 0–1. At 0.5 oxygen, damage is 1.625
				// times base.
				e.DamageStat = Mathf.Lerp(baseDamage * 0.75f, baseDamage * 2.5f, breathing.Oxygen);
			};
		}
	}
}
