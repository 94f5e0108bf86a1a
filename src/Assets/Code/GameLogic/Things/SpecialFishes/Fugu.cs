/*
 * A pufferfish driven by PassiveValue, which sets how inflated it is. Update eases a blend shape
 * toward the inflation, and LateUpdate scales the chest up and other bones down at high detail.
 * Inflation also slows the fish, and the Scale property grows up to double. FixedUpdate sizes a
 * trigger sphere that deals poison and knockback on contact above 0.8 inflation. Escaping fires
 * the active ability, and OnActiveCast hits every bitten target for heavier normal damage.
 */
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Assets.Code.Things.SpecialFishes;
using Assets.Code.Things;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Fugu : Blue
    {
        /// <summary>
        /// These references must be assigned on the prefab; Update and LateUpdate use them
        /// unchecked.
        /// </summary>
        public SkinnedMeshRenderer SkinnedMeshRenderer;
        public Transform Chest, Head, ChestFin, LowChest, RightFin, LeftFin;
        public SphereCollider Trigger;

        protected override void Update()
        {
            base.Update();
            // Eases at rate 5 per second toward a weight of 0..100; a PassiveValue of 0.4 aims at
            // 40.
            SkinnedMeshRenderer.SetBlendShapeWeight(0, Mathf.Lerp(SkinnedMeshRenderer.GetBlendShapeWeight(0), PassiveValue * 100f, Time.deltaTime * 5f));
        }
        protected override void LateUpdate()
        {
            base.LateUpdate();
            // Both the bone scaling and the speed handling below run only at high detail.
            if (HighDetail)
            {
                // At full inflation the chest reaches 1.15 while the head and fins shrink to 0.85.
                Chest.localScale = Vector3.one + Vector3.one * PassiveValue * 0.15f;
                Head.localScale = Vector3.one - Vector3.one * PassiveValue * 0.15f;
                ChestFin.localScale = Vector3.one - Vector3.one * PassiveValue * 0.15f;
                LowChest.localScale = Vector3.one - Vector3.one * PassiveValue * 0.15f;
                RightFin.localScale = Vector3.one - Vector3.one * PassiveValue * 0.15f;
                LeftFin.localScale = Vector3.one - Vector3.one * PassiveValue * 0.15f;          
                EyeSlide += PassiveValue * Time.deltaTime;
                // Near full inflation speed loses 10% per frame. Otherwise it eases back toward
                // MovemSpeed over roughly five seconds.
                if (PassiveValue > 0.98)
                {
                    CurrentSpeed *= 0.9f;
                }
                else
                {
                    CurrentSpeed = Mathf.Lerp(CurrentSpeed, MovemSpeed, Time.deltaTime / 5f);
                }
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                // In a networked session only the authority drives the trigger. Offline it always
                // runs.
                if (!hasAuthority) return;
            }
            Trigger.enabled = PassiveValue > 0.1f;
            if (PassiveValue > 0.1f)
            {
                // For example, a PassiveValue of 0.5 gives a radius of 0.55.
                Trigger.radius = 1.1f * PassiveValue;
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

        public override float Scale
        {
            get
            {
                // At _scale 1, a PassiveValue of 0.5 gives 1.5. Damage and knockback ratios below
                // use this inflated value.
                return _scale + _scale * PassiveValue;
            }
        }
        protected override void RotateToTargetFree()
        {
            // Skips rotation when rotation is rigidly controlled or there is no rigidbody.
            if (RigidControll || rigidbody == null) return;
            // Only a mostly deflated fish has its spin cancelled and roll levelled, so a puffed
            // fish can tumble.
            if (PassiveValue < 0.3f)
            {
                rigidbody.angularVelocity = Vector3.zero;
                var eulerAngles = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, 0)), 30f * Time.deltaTime * (!IsContolledExternaly ? 0.85f : 1f));
            }
            rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation, Time.deltaTime * RotationSpeed));
        }

        void OnTriggerEnter(Collider other)
        {
            // Contact only hurts above 0.8 inflation and ignores its own colliders.
            if (PassiveValue > 0.8f && other.attachedRigidbody != null && other.attachedRigidbody != rigidbody)
            {
                var newTarget = other.attachedRigidbody.GetComponent<ActiveThing>();
                // Other Fugu are exempt.
                if (newTarget != null && newTarget.GetType() != GetType())
                {
                    DealDamage(newTarget, LivingEntity.CalculateDamage(Scale) * 1f * PassiveValue, LivingEntity.DamageType.Poison);
                    if (!(newTarget is Food))
                    {
                        // Knockback scales with the size ratio. At Scale 2 against 1, the target
                        // gets twice the velocity times 2, and the Fugu gets half its velocity
                        // times 2 backwards.
                        other.attachedRigidbody.AddForceAtPosition(rigidbody.velocity * (Scale / newTarget.Scale) * 2f, transform.position, ForceMode.VelocityChange);
                        rigidbody.AddForceAtPosition(-rigidbody.velocity * (newTarget.Scale / Scale) * 2f, other.transform.position, ForceMode.VelocityChange);
                    }
                }
            }
        }

        /// <summary>
        /// Deals five times the base damage scaled by inflation to each bitten target of another
        /// type. It clears bites on both sides and applies the same knockback as on contact.
        /// </summary>
        public void OnActiveCast()
        {
            for (int i = 0; i < Bitten.Count; i++)
            {
                var newTarget = Bitten[i];
                if (newTarget != null && newTarget.GetType() != GetType())
                {
                    DestroyBite();
                    DealDamage(newTarget, LivingEntity.CalculateDamage(Scale) * 5f * PassiveValue, LivingEntity.DamageType.Normal);
                    // This is rechecked after DealDamage, because a destroyed Unity object
                    // compares equal to null.
                    if (newTarget != null)
                    {
                        if (newTarget is LivingEntity)
                            (newTarget as LivingEntity).DestroyBite();
                        if (!(newTarget is Food))
                        {
                            newTarget.rigidbody.AddForceAtPosition(rigidbody.velocity * (Scale / newTarget.Scale) * 2f, transform.position, ForceMode.VelocityChange);
                            rigidbody.AddForceAtPosition(-rigidbody.velocity * (newTarget.Scale / Scale) * 2f, newTarget.transform.position, ForceMode.VelocityChange);
                        }
                    }
                }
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
