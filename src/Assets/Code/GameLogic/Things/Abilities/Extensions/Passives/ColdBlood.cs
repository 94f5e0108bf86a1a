/*
 * ColdBlood ties a MarineLizardWalkable's movement speed to PassiveValue, which starts at 0.5.
 * Standing above water level raises it, faster when not swimming, and being below water level
 * slowly lowers it.
 */
using UnityEngine;
using Assets.Code.GameLogic.Things.SpecialFishes;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class ColdBlood : Passive 
	{
		public ColdBlood()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			var mar = e as MarineLizardWalkable;
			base.Apply (mar);
			mar.PassiveValue = 0.5f;
			var damage = e.DamageStat;
			var baseMovement = e.MovemSpeed;
			mar.OnFixedUpdate += (f) =>
			{
				// Lerp clamps its factor to 0–1, so speed ranges from 40% to 120% of base. At the
				// starting value of 0.5 it is 80%.
				mar.MovemSpeed = Mathf.Lerp(baseMovement * 0.4f, baseMovement * 1.2f, mar.PassiveValue);
				if (mar.Standing && mar.IsAboveWaterLevel)
				{
					if (mar.IsSwimming)
					{
						mar.PassiveValue += f/90;
					}
					else
					{
						mar.PassiveValue += f/30;
					}
				}
				if (!mar.IsAboveWaterLevel)
				{
					mar.PassiveValue -= f/200;
				}
			};
		}
	}
}
