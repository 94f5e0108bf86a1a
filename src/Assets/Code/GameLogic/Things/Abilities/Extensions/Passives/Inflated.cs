/*
 * Inflated fires the entity's active ability by itself when damage is taken and the active
 * cooldown is under 0.1. It drains PassiveValue while that cooldown is below 4.
 */
using UnityEngine;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Inflated : Passive 
	{
		public Inflated()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
			base.Apply (e);

            e.OnTakeDamage += (thing, f, dd) =>
            {
                if (e.ActiveCooldown < 0.1f)
                {
                    e.Active.Activate(e);	
                }
            };

			e.OnFixedUpdate += (f) =>
			{
			    if (e.ActiveCooldown < 4)
			    {
                    e.PassiveValue -= f;
			    }
			};
		}
	}
}
