/*
 * Attraction drives an AnglerFish lure. PassiveValue charges while swimming and decays while
 * still, and Fade rises toward 1 once the fish stays still past FadeDelay; both feed the camo
 * shader. With enough charge and fade, the lure turns edible non-player creatures in view toward
 * the angler. Damage resets the charge, and casts or damage reset the fade.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.Things.Extensions;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Passives
{
    using System.Collections.ObjectModel;
    using UnityEngine;

    public class Attraction : Passive
    {
        public override void Apply(LivingEntity e)
        {
            base.Apply(e);

            var angler = e as AnglerFish;

            e.OnDealDamage += (thing, f, dd) =>
            {
                e.PassiveValue -= 0.3f;
            };

            e.OnTakeDamage += (f, thing, dd) =>
            {
                e.PassiveValue -= 0.3f;
            };

            bool materialsCreated = false;

            ReadOnlyCollection<DetailRenderer>
                renderers = e.GetDetailRenderers;

            // These run after the earlier -0.3 handlers on the same events, so any hit dealt or
            // taken leaves PassiveValue at 0.
            e.OnDealDamage += (thing, f, dd) =>
            {
                e.PassiveValue = 0;
            };

            e.OnTakeDamage += (f, thing, dd) =>
            {
                e.PassiveValue = 0;
            };

            // A cast drops Fade to 0 and delays refading by five seconds. Taking damage does the
            // same but delays for ten.
            e.OnCast += (type1, b) =>
            {
                angler.Fade = 0;
                angler.FadeDelay = 5;
            };

            e.OnTakeDamage += (f, thing, dd) =>
            {
                angler.Fade = 0;
                angler.FadeDelay = 10;
            };

            e.OnFixedUpdate += f =>
            {
                angler.FadeDelay -= f;

                if (angler.PassiveValue > 0.3f)
                {
                    if (angler.Fade > 0.5f)
                    {
                        var list = angler.View.thingsIn;
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Each creature in view is pulled with chance PassiveValue/2 per step,
                            // for example 40% at p = 0.8. A pulled creature turns 0.5*p of the way
                            // toward the angler.
                            if (Random.Range(0f, 2f) < angler.PassiveValue)
                            {
                                var living = list[i] as LivingEntity;

                                if (living != null)
                                {
                                    if (angler.CanEatThisTing(living))
                                    {
                                        if (!living.IsMyPlayer)
                                        {
                                            living.TargetRotation = Quaternion.Lerp(living.TargetRotation,
                                                Quaternion.LookRotation(angler.Position - living.Position +
                                                                        Vector3.forward),
                                                0.5f*angler.PassiveValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Swimming charges 0.1 per second and keeps FadeDelay at least 1. Fading therefore
                // starts about 0.9 seconds after the fish stops, once FadeDelay drops below 0.1.
                if (e.IsSwimming)
                {
                    e.PassiveValue += f/10;
                    if (angler.FadeDelay < 1f)
                    {
                        angler.FadeDelay = 1f;
                    }
                    angler.Fade = 0;
                }
                else
                {
                    if (angler.FadeDelay < 0.1f)
                    {
                        e.PassiveValue -= f/90;
                        angler.Fade = Mathf.Lerp(angler.Fade, 1, f);
                    }
                }

                // Camo materials are created on the first step, and the renderer list is fetched
                // again at that point.
                if (!materialsCreated)
                {
                    materialsCreated = true;
                    renderers = e.GetDetailRenderers;
                    for (int i = 0; i < renderers.Count; i++)
                    {
                        if (renderers[i].BaseMaterial != null)
                        {
                            renderers[i].Renderer.material =
                                MaterialManager.GetCamoMat(renderers[i].BaseMaterial);
                        }
                    }
                }
                for (int i = 0; i < renderers.Count; i++)
                {
                    if (renderers[i].BaseMaterial != null)
                    {
                        // Both shader inputs use (x - 0.1)*1.1. For example, Fade 1 gives 0.99 and
                        // Fade 0 gives -0.11.
                        renderers[i].Renderer.material.SetFloat("_Fade", (angler.Fade - 0.1f)*1.1f);
                        renderers[i].Renderer.material.SetFloat("_EmissionBoost", (angler.PassiveValue - 0.1f)*1.1f);
                    }
                }

                // At exactly 0.5 both checks fire and the angler ends visible. Above 0.5 it is
                // invisible, and below 0.5 it is visible.
                if (angler.Fade >= 0.5f && !e.Invisible)
                {
                    e.Invisible = true;
                }
                if (e.Invisible && angler.Fade <= 0.5f)
                {
                    e.Invisible = false;
                }
            };
        }
    }
}
