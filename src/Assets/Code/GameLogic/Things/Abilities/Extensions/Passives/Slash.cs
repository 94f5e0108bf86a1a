/*
 * Slash eases PassiveValue toward the entity's speed as a fraction of maxSpeed, clamped to 0–1.
 * SlashSword reads this value as its damage and push factor.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Slash : Passive 
	{
		public float maxSpeed = 2;
		public Slash()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			base.Apply (e);

		    e.OnFixedUpdate += f =>
		    {
		        e.PassiveValue = Mathf.Lerp(e.PassiveValue, Mathf.Clamp01(e.Magnitude/maxSpeed), f*3);
		    };
		}
	}
}
