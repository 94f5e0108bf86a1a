using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    /// <summary>
    /// Represents the baby cuttlefish
    /// </summary>
    public class BabyCuttleFish : Baby
    {
        /// <summary>
        /// The renderer of the fish
        /// </summary>
        public SkinnedMeshRenderer Renderer;

        /// <summary>
        /// The heads and their positions
        /// </summary>
        public List<Transform> Heads;

        /// <summary>
        /// The passive value last applied to the emission
        /// </summary>
        private float _lastPassiveValue;

        /// <summary>
        /// Awake the cuttlefish
        /// </summary>
        protected override void Start()
        {
            base.Start();
            for (int i = 0; i < Heads.Count; i++)
            {
                Animation["OpenMouth"].AddMixingTransform(Heads[i]);
            }
            // Renderer.material makes a per-instance copy, so the emission changes here touch only
            // this fish.
            Renderer.material.SetFloat("_EmissionBoost", 0f);

            OnUpdate += delegate (float f, LivingEntity entity)
            {
                // Emission is pushed only when PassiveValue moves more than 0.1, to avoid setting
                // the material every update.
                if (Mathf.Abs(_lastPassiveValue - PassiveValue) > 0.1f)
                {
                    _lastPassiveValue = PassiveValue;
                    // Example: a PassiveValue of 0.6 gives a boost of 0.55, and at 0.1 the boost
                    // is zero.
                    Renderer.material.SetFloat("_EmissionBoost", (PassiveValue - 0.1f) * 1.1f);
                }
            };
        }

        /// <summary>
        /// Is this a boss
        /// </summary>
        public override bool IsBoss
        {
            get
            {
                // An invisible cuttlefish reports itself as a boss.
                return base.IsBoss || Invisible;
            }
        }

        /// <summary>
        /// The skin
        /// </summary>
        protected override void SetSkin()
        {

        }

        /// <summary>
        /// Use [Active] if is accessible
        /// </summary>
        protected override void Escape()
        {
            base.Escape();
            // The active ability is used while escaping only once its cooldown is nearly over.
            if (ActiveCooldown < 0.1f)
                Active.Activate(this);
        }

        /// <summary>
        /// Swimming is weaker while the passive value is high
        /// </summary>
        protected override void OnAttemptToSwim()
        {
            if (IsSwimming && !IsAboveWaterLevel)
            {
                // A sprint multiplies force by 3 * (0.33 + Energy) and by scale clamped to 0.7 to
                // 1.3, so low energy weakens it.
                float force = DragBoost * GlobalFishSpeed * CurrentSpeed * (IsSprinting ? 3 * (0.33f + Energy) * Mathf.Clamp(_scale, 0.7f, 1.3f) : 1) * TotalSpeedModfier;
                if (IsSprinting)
                {
                    Energy -= force;
                }
                if (PassiveValue > 0.5f)
                {
                    // Energy is charged before this cut, so sprinting with a high passive costs
                    // full energy for a third of the push.
                    force *= 0.33f;
                }
                rigidbody.AddRelativeForce((GoVector * force) * FixedDeltaTime() * 500 * (1 - Slow), ForceMode.VelocityChange);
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
