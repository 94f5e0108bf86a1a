/*
 * Lobster variant that fires its Active ability as soon as the cooldown falls to 0.1, never gets
 * scared while Invisible, and crawls with Activity-scaled random turns. In networked play,
 * FixedUpdate triggers the ability only on the instance with authority, after the base physics
 * step.
 */
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using Assets.Code.Things.SpecialFishes;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Trilobite : Lobster
    {
        [NotNull]
        public Transform _head;

        protected override void Start()
        {
            base.Start();
            // Hide on layer 2 overrides the clips on lower layers.
            Animation["Hide"].layer = 2;
            // OpenMouth animates only the head hierarchy.
            Animation["OpenMouth"].AddMixingTransform(_head.transform);
        }


        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!hasAuthority)
                {
                    return;
                }
            }

            // Skipped while externally controlled or already invisible.
            if (!IsContolledExternaly && ActiveCooldown <= 0.1f && Active != null && !Invisible)
            {
                Active.Activate(this);
            }
        }

        public override bool ShouldGetScared(LivingEntity other)
        {
            if (Invisible) return false;
            return base.ShouldGetScared(other);
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            // With Activity 1, 5% of calls start forward swimming and 20% pick a new heading.
            if (Random.Range(0f, 100f) < 5f*Activity)
            {
                IsSwimming = true;
                GoVector = Vector3.forward;
            }
            if (Random.Range(0f, 100f) < 20f*Activity)
            {
                RaycastHit hit;
                // Within 0.75*Scale of the ground, the heading is nudged 10% toward its reflection
                // off the surface.
                if (!IsContolledExternaly && Physics.Raycast(Position, Vector3.down, out hit, Scale*0.75f, layerMask))
                {
                    TargetRotation = Quaternion.Lerp(TargetRotation,
                        Quaternion.LookRotation(Vector3.Reflect(TargetRotation*Vector3.forward, hit.normal)), 0.1f);
                }
                Vector3 euler = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.Lerp(TargetRotation,
                    Quaternion.Euler(new Vector3(euler.x + Random.Range(-25f, 25f), euler.y + Random.Range(-25f, 25f),
                        euler.z)), 0.5f);
            }

            // Swimming stops on 5% of calls, regardless of Activity.
            if (IsSwimming && Random.Range(0f, 100f) < 5f)
            {
                IsSwimming = false;
            }
        }
    }
}
