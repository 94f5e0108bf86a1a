/*
 * Lifesteal works while the entity has a living target bitten. The charge grows with the victim's
 * scale, and now and then a scale/500 slice of health moves from the victim to the entity, also
 * granting experience. Every hit on a living thing clears its RigidControll.
 */
using UnityEngine;
using System;
using Assets.Code.Maps;
using Assets.Code.GameLogic.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Lifesteal : Passive 
	{
		public Lifesteal()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			base.Apply (e);
			e.OnFixedUpdate += (f) =>
			{
				if (e.BittenInto != null)
				{
					var ent = e.BittenInto as LivingEntity;

					if (ent != null && !ent.Dead)
					{
						e.PassiveValue += (Time.fixedDeltaTime/30)*ent.Scale;
						// Range(0, 100) returns 0–99, so only 99 passes: about a 1% chance per
						// fixed step.
						if (UnityEngine.Random.Range(0, 100) > 98)
						{
							e.Experience += ent.Scale/500;
							ent.Health -= ent.Scale/500;
							if (e.Health < e.MaxHealth)
							{
								e.Health += ent.Scale/500;
							}
						}			
					}
				}
			};
			
			e.OnDealDamage += (thing, f, dd) =>
			{
				var ent = thing as LivingEntity;
				if (ent != null)
				{
					ent.RigidControll = false;
				}				
			};
		}
	}
}
