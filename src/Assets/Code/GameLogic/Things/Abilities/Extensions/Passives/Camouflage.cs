/*
 * Camouflage fades the entity out as PassiveValue rises. The charge grows while the entity is
 * pressed against mask-256 geometry on two axes, drains while swimming, and resets on any damage
 * dealt or taken. Above 0.5 the entity is marked Invisible and its eyes are hidden.
 */
using UnityEngine;
using Assets.Code.Things.Extensions;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
	public class Camouflage : Passive 
	{
		public Camouflage()
		{
		}

		public override void Apply (LivingEntity e)
		{
			base.Apply (e);
			// Handlers run in the order they were subscribed, so the zeroing handlers registered
			// below decide the final value on each hit.
			e.OnDealDamage += (thing, f, dd) =>
			{
				e.PassiveValue -= 0.3f;
			};
			e.OnTakeDamage += (f, thing, dd) =>
			{
				e.PassiveValue -= 0.3f;
			};
			
			var materialsCreated = false;
			var renderers = e.GetDetailRenderers;
			
			e.OnDealDamage += (thing, f, dd) =>
			{
				e.PassiveValue = 0;
			};
			
			e.OnTakeDamage += (f, thing, dd) =>
			{
				e.PassiveValue = 0;
			};
			
			e.OnFixedUpdate += f =>
			{
				if (e.IsSwimming)
				{
					e.PassiveValue -= f/2;
				}
				else
				{
                    // Charge grows only when a 1-unit ray hits mask 256 above or below the entity
                    // and another hits to its left or right.
                    if ((Physics.Raycast(e.Position, e.transform.up, 1f, 256) || Physics.Raycast(e.Position, -e.transform.up, 1f, 256))
                        && (Physics.Raycast(e.Position, e.transform.right, 1f, 256) || Physics.Raycast(e.Position, -e.transform.right, 1f, 256)))
					{
						e.PassiveValue += f;
					}
				}
				
				// Renderers are fetched again on the first fixed step after Apply, rather than
				// relying only on the list read at Apply time.
				if (!materialsCreated)
				{
					materialsCreated = true;
					renderers = e.GetDetailRenderers;
				}

				for (int i = 0; i < renderers.Count; i++) 
				{
					if (renderers[i].Renderer is ParticleSystemRenderer) continue;
				
					
					if (renderers[i].BaseMaterial == null) continue;
												
						if (renderers[i].BaseMaterial != null)
						{
							// Fade is (charge - 0.1) * 1.1, so charge 0.1 gives 0 and charge 1
							// gives 0.99. Particle renderers and renderers without a BaseMaterial
							// are skipped.
							renderers[i].Renderer.material.SetFloat("_Fade", (e.PassiveValue - 0.1f)*1.1f);
						}
				}

				// Both checks use the 0.5 boundary. The Invisible flag keeps the eyes from being
				// toggled on every step.
				if (e.PassiveValue >= 0.5f && !e.Invisible)
				{
					e.Invisible = true;
					var eyes = e.GetEyes;
					for (int i = 0; i < eyes.Count; i++) 
					{
						eyes[i].gameObject.SetActive(false);
					}
				}

				if (e.Invisible && e.PassiveValue <= 0.5f)
				{
					e.Invisible = false;
					var eyes = e.GetEyes;
					for (int i = 0; i < eyes.Count; i++) 
					{
						eyes[i].gameObject.SetActive(true);	
					}
				}
			};
		}
	}
}
