/*
 * SandHide toggles sand camouflage. Activate casts a short ray downward, and if it hits terrain
 * with enough sand, Hide swaps the renderers to camo materials and subscribes IncreaseInvisibility
 * to the per-frame update. A second activation, taking damage, sprinting or leaving terrain calls
 * Show, which restores the materials, unsubscribes and reverses the hide animation. The Invisible
 * flag decides which branch Activate takes.
 */
using Assets.Code.Generic;
using System.Collections.ObjectModel;
using Assets.Code.GameLogic.Things.Extensions;

namespace Assets.Code.GameLogic.Things.Abilities.Extensions.Actives
{
    using UnityEngine;

    public class SandHide : Active
    {
        public override float Cooldown
        {
            get { return 3; }
        }

        public override void Apply(LivingEntity e)
        {
            base.Apply(e);
            // Registered once per Apply; any damage taken while Invisible breaks cover at once.
            e.OnTakeDamage += (f, thing, arg3) =>
            {
                if (e.Invisible)
                {
                    Show(e);
                }
            };
        }

        public override void Activate(LivingEntity e)
        {
            // This check comes before base.Activate, so a press during the countdown neither acts
            // nor restarts the cooldown. The countdown itself runs in the handler added by
            // base.Apply.
            if (e.ActiveCooldown >= 0.1f)
                return;

            base.Activate(e);
            if (!e.Invisible)
            {
                RaycastHit hit;

                // The ray reaches a third of the entity's Scale below its position and only hits
                // colliders in the fixed layer mask. If the ground is farther away, nothing is hit
                // and the press only spends the cooldown.
                Physics.Raycast(e.Position, e.transform.up * -1,
                    out hit, e.Scale/3, 256);

                if (hit.collider != null)
                {
                    TerrainUtilities t = hit.collider.GetComponent<TerrainUtilities>();

                    if (t != null)
                    {
                        float amount = t.GetSandAmount(hit.point);

                        // Hiding needs a sand amount above 0.3 at the hit point.
                        if (amount > 0.3f)
                        {
                            Hide(e);
                        }
                    }
                }
            }
            else
            {
                Show(e);
            }
        }

        /// <summary>
        /// Runs every update while hidden. Hide starts _Fade at -0.2 and this adds deltaTime/10, so
        /// _Fade passes 0.5 after about seven seconds; each renderer is then switched off entirely.
        /// </summary>
        void IncreaseInvisibility(float deltaTime, LivingEntity e)
        {
            ReadOnlyCollection<DetailRenderer> detailRenderers = e.GetDetailRenderers;
            for (int i = 0; i < detailRenderers.Count; i++)
            {
                if (detailRenderers[i].BaseMaterial != null)
                {
                    detailRenderers[i].Renderer.material.SetFloat("_Fade",
                        detailRenderers[i].Renderer.material.GetFloat("_Fade") + deltaTime/10f);

                    if (detailRenderers[i].Renderer.material.GetFloat("_Fade") > 0.5f)
                    {
                        detailRenderers[i].Renderer.enabled = false;
                    }
                }
            }

            if (e.IsSprinting)
            {
                Show(e);
            }

            // Integer Range(0, 100) returns 0 to 99, so about 4 updates in 100 recheck the ground.
            // A hit on a collider without TerrainUtilities reveals the entity, while no hit at all
            // leaves it hidden.
            if (UnityEngine.Random.Range(0, 100) > 95)
            {
                RaycastHit hit;

                Physics.Raycast(e.Position, e.transform.up * -1,
                    out hit, e.Scale/3, 256);

                if (hit.collider != null)
                {
                    TerrainUtilities t = hit.collider.GetComponent<TerrainUtilities>();

                    if (t == null)
                    {
                        Show(e);
                    }
                }
            }
        }

        void Hide(LivingEntity e)
        {
            ReadOnlyCollection<DetailRenderer> detailRenderers = e.GetDetailRenderers;
            for (int i = 0; i < detailRenderers.Count; i++)
            {
                if (detailRenderers[i].BaseMaterial != null)
                {
                    // Only renderers with a BaseMaterial are swapped, because Show restores
                    // exactly that material. Shadows stay off while camouflaged.
                    detailRenderers[i].Renderer.material = MaterialManager.GetCamoMat(detailRenderers[i].BaseMaterial);
                    detailRenderers[i].Renderer.material.SetFloat("_Fade", -0.2f);
                    detailRenderers[i].Renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }

            GFX.Instance.Spawn("Sand", e.transform.position, Quaternion.LookRotation(-e.Forward + Vector3.up));
            e.Invisible = true;
            // This is a method-group subscription, so the matching -= in Show removes this same
            // handler.
            e.OnUpdate += IncreaseInvisibility;

            e.Animation["Hide"].time = 0;
            e.Animation["Hide"].speed = 1;
            e.Animation.Blend("Hide", 1);
        }

        void Show(LivingEntity e)
        {
            ReadOnlyCollection<DetailRenderer> detailRenderers = e.GetDetailRenderers;
            for (int i = 0; i < detailRenderers.Count; i++)
            {
                if (detailRenderers[i].BaseMaterial != null)
                {
                    detailRenderers[i].Renderer.enabled = true;
                    detailRenderers[i].Renderer.material = detailRenderers[i].BaseMaterial;
                    detailRenderers[i].Renderer.shadowCastingMode =
                        UnityEngine.Rendering.ShadowCastingMode.On;
                }
            }

            e.Invisible = false;
            e.OnUpdate -= IncreaseInvisibility;

            // Plays Hide backwards from 1.15 seconds. After one second it drops the blend weight
            // and rewinds the clip; the null check skips this if the entity is gone by then.
            e.Animation["Hide"].time = 1.15f;
            e.Animation["Hide"].speed = -1;
            e.Animation.Blend("Hide", 1);
            RunOnUnity.RunDelayed(1f, () =>
            {
                if (e != null)
                {
                    e.Animation.Blend("Hide", 0f);
                    e.Animation["Hide"].time = 0f;
                }
            });
        }
    }
}
