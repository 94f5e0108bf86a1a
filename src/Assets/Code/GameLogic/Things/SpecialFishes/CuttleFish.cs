/*
 * A predator that glows and slows as PassiveValue rises. At Start it limits the mouth animation to
 * the head transforms, zeroes the emission, and subscribes an update handler. That handler
 * rewrites emission only when PassiveValue has drifted by more than 0.1. Escaping fires its active
 * ability when the cooldown is near zero. It counts as a boss while invisible, and its swim force
 * is cut to a third when PassiveValue exceeds 0.5.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class CuttleFish : Predator
    {
        public SkinnedMeshRenderer Renderer;
        public List<Transform> Heads;
        /// <summary>
        /// This holds the last PassiveValue pushed to the material. Starting at 0 means nothing is
        /// written until PassiveValue first exceeds 0.1.
        /// </summary>
        float _lastPassiveValue;

        protected override void Start()
        {
            base.Start();
            for (int i = 0; i < Heads.Count; i++)
            {
                // Each head becomes a mixing transform, so the OpenMouth clip only animates those
                // bones.
                Animation["OpenMouth"].AddMixingTransform(Heads[i]);
            }
            Renderer.material.SetFloat("_EmissionBoost", 0f);
            this.OnUpdate += (f, entity) =>
            {
                if (Mathf.Abs(_lastPassiveValue - PassiveValue) > 0.1f)
                {
                    _lastPassiveValue = PassiveValue;
                    // For example, a PassiveValue of 0.5 gives (0.5 - 0.1) × 1.1 = 0.44 emission
                    // boost.
                    Renderer.material.SetFloat("_EmissionBoost", (PassiveValue - 0.1f) * 1.1f);
                }
            };
        }

        public override bool IsBoss
        {
            get
            {
                // Invisibility alone is enough to count as a boss.
                return base.IsBoss || Invisible;
            }
        }

        protected override void Escape()
        {
            base.Escape();
            if (ActiveCooldown < 0.1f)
            {
                Active.Activate(this);
            }
        }

        protected override void OnAttemptToSwim()
        {
            if (IsSwimming && !IsAboveWaterLevel)
            {
                // Sprint multiplies by 3 × (0.33 + Energy) × scale clamped to 0.7..1.3. For
                // example, Energy 0.5 at scale 1 gives 2.49 times the normal force.
                float force = Fish.DragBoost * Fish.GlobalFishSpeed * CurrentSpeed * (!IsSprinting ? 1f : 3f * (0.33f + Energy) * Mathf.Clamp(_scale,0.7f,1.3f)) * TotalSpeedModfier;
                // Energy is drained by the full force before the passive cut below, so a glowing
                // sprint costs as much as a normal one.
                if (IsSprinting)
                    Energy -= force;
                if (PassiveValue > 0.5f)
                    force *= 0.33f;
                // VelocityChange ignores mass. The ×500 scales by the fixed step, and Slow of 1
                // stops the push completely.
                rigidbody.AddRelativeForce(GoVector * force * FixedDeltaTime() * 500f * (1 - Slow), ForceMode.VelocityChange);
            }
        }
        
        private void UNetVersion()
        {
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
