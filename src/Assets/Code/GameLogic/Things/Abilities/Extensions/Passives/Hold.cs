/*
 * Hold charges PassiveValue from fixed-step time and turns it into bonus bite hold, plus bonus
 * wiggle when the entity is a Fish. Dealing damage resets the charge.
 */
using UnityEngine;
using Assets.Code.Things;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Ultimates;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Hold : Passive 
	{
		public Hold()
		{
		}

		public override void Apply (LivingEntity e)
		{
            base.Apply(e);
            var fish = e as Fish;

            e.OnFixedUpdate += (f) =>
            {
                // Uses Time.fixedDeltaTime instead of f, so the charge grows one unit per second
                // of fixed time. Both bonuses are four times the charge.
                e.PassiveValue += Time.fixedDeltaTime / 1;
                if (fish != null)
                {
                    fish.BonusWiggle = e.PassiveValue*4;
                }
                e.BonusBiteHold = e.PassiveValue * 4;
            };
			
			e.OnDealDamage += (thing, f, dd) =>
			{
				e.PassiveValue = 0;
			};
		}
	}
}
