/*
 * Hypnose charges while the entity's Action object is active, three times faster out of water, and
 * dealing damage resets the charge. Past 0.1 charge it sphere-casts ahead for living entities,
 * stops their swimming and turns their target rotation toward the caster. While the action is
 * inactive the charge drains.
 */
using Assets.Code;
using Assets.Code.GameLogic.Things.Abilities;
using Assets.Code.GameLogic.Things.Abilities.Extensions;
using Assets.Code.GameLogic.Things.SpecialFishes;
using UnityEngine;
using System.Collections.Generic;

public class Hypnose : Passive 
{
    public Hypnose()
	{
	}
	
	public override void Apply(Assets.Code.LivingEntity e)
	{
		base.Apply (e);

		// These buffers are reused every frame: the cast fills at most 10 hits without allocating,
		// and thingsIn is cleared at the start of each active frame.
		var hits = new RaycastHit[10];
		var thingsIn = new List<LivingEntity>();
            
		
		e.OnDealDamage += (thing, f, dd) =>
		{
			e.PassiveValue = 0;			
		};
		
		e.OnUpdate += (f, en) =>
		{
			if (en.Action != null && en.Action.gameObject.activeSelf)
			{
				if (thingsIn.Count > 0)
				{
					thingsIn.Clear();
				}
				
				if (en.IsSwimming)
				{
					en.PassiveValue += Time.deltaTime/9;
				}
				else
				{
					en.PassiveValue += Time.deltaTime/3;
				}
				
				if (en.PassiveValue > 0.1f)
				{
                    var hitCount = Physics.SphereCastNonAlloc(en.transform.position, 2, en.Forward, hits, 5 * en.Scale, 1024,
                        QueryTriggerInteraction.Ignore);
					for (int i = 0; i < hitCount; i++) 
					{
                        var rigid = hits[i].rigidbody;
						if (rigid != null)
						{				       					
	                        var liv = rigid.GetComponent<LivingEntity>();
							
							// A rigidbody without a LivingEntity adds a null entry, which the loop
							// below skips.
							if (liv != en)
							{
								thingsIn.Add(liv);
							}
						}
					}
				}
				
				if (thingsIn.Count > 0)
				{
					for (int i = 0; i < thingsIn.Count; i++) 
					{
						if (thingsIn[i] == null || thingsIn[i] is CuttleFish || thingsIn[i] is BabyCuttleFish) continue;

						if (en.PassiveValue > 0.1f)
						{
						    thingsIn[i].IsSwimming = false;
						}
                        
						// The turn rate is 15 degrees times the charge per frame, for example 3
						// degrees at charge 0.2. Cuttlefish and baby cuttlefish are never
						// affected.
						thingsIn[i].TargetRotation = Quaternion.RotateTowards(thingsIn[i].TargetRotation, Quaternion.LookRotation(en.Position - thingsIn[i].Position), 15*en.PassiveValue);
					}
				}
			}
			else
			{
				en.PassiveValue -= Time.deltaTime;
			}
		};
	}
}
