/*
 * Panic adds 0.75 charge whenever the entity confronts a Predator of another type and plays a
 * camera shake for the local player. The charge is spent as a speed boost that falls by f/15 each
 * fixed step.
 */
using UnityEngine;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Generic;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Panic : Passive 
	{
		public Panic()
		{
		}
		
		public override void Apply (LivingEntity e)
		{
		    base.Apply (e);

            // A Baby compares the predator with its AdultFish's type instead of its own type, so
            // its parent's kind never makes it panic.
            if (e is Baby)
            {
                var baby = e as Baby;
                e.OnConfront += (thing) =>
                    {
                        if (thing is Predator && baby.AdultFish.GetType() != thing.GetType())
                        {
                            e.PassiveValue += 0.75f;
                            if (e.IsMyPlayer)
                            {
                                InGameCamera.Instance.GetComponent<Animation>().Play("CameraScareAnimation");
                            }
                        }
                    };
            }
            else
            {
                
                e.OnConfront += (thing) =>
                    {
                        if (thing is Predator && thing.GetType() != e.GetType())
                        {
                            e.PassiveValue += 0.75f;
                            if (e.IsMyPlayer)
                            {
                                InGameCamera.Instance.GetComponent<Animation>().Play("CameraScareAnimation");
                            }
                        }
                    };
            }

            e.OnFixedUpdate += (f) =>
            {
                if (e.PassiveValue > 0)
                {
                    // CurrentSpeed is set only while the charge is positive: at charge 0.75 it
                    // becomes 1.75. Once the charge reaches zero or below, this handler stops
                    // touching CurrentSpeed.
                    e.CurrentSpeed = 1 + e.PassiveValue;
                    e.PassiveValue -= f / 15;
                }
            };
		}
	}
}
