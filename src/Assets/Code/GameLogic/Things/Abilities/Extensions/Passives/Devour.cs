/*
 * Devour grows the entity's EatModifier with PassiveValue. The charge builds over time, halves on
 * each meal and resets when damage is dealt.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Devour : Passive 
	{
		public Devour()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			base.Apply (e);
			var baseEatSize = e.EatModifier;
			
			e.OnDealDamage += (thing, f, dd) =>
			{
				e.PassiveValue = 0;
			};
			
			e.OnEat += thing =>
			{
				e.PassiveValue *= 0.5f;
			};
			
			e.OnFixedUpdate += f =>
			{
				e.PassiveValue += f/10;
				// At charge 1 the modifier is 1.5 times its base value.
				e.EatModifier = baseEatSize + (baseEatSize*e.PassiveValue*0.5f);
			};
		}
	}
}
