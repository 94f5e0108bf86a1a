/*
 * A cloud of food, kept in a live count, that creatures graze by passing through it. Its particle
 * emission and particle lifetime both follow its size.
 */
using UnityEngine;

namespace Assets.Code.Things.Foods
{
    public class Plancton : Food
    {
        public static int Amount;

        private ParticleSystem _particleSystem;

        protected override void Start()
        {
            base.Start();
            Amount++;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Amount--;
        }

        private void OnTriggerEnter(Collider other)
        {
            // A collider without a rigidbody is no creature.
            if (other.attachedRigidbody == null)
                return;
            LivingEntity otherEntity = other.attachedRigidbody.GetComponent<LivingEntity>();
            if (otherEntity != null)
            {
                // A creature takes 0.05 + Scale × speed / 100, but never more than is left. At
                // Scale 1 and speed 5 that is 0.1, and the creature gains 0.1 / 3 as experience.
                float amount = Mathf.Clamp(0.05f +
                    otherEntity.Scale * otherEntity.rigidbody.velocity.magnitude / 100, 0,
                    _scale);
                otherEntity.Experience += amount/3;
                Scale -= amount;
            }
        }

        public override float Scale
        {
            get { return _scale; }
            // The size never goes below MinSize, so grazing stops shrinking it there. The particle
            // system is looked up on each set, so the setter works even before Start.
            set {
                _scale = Mathf.Clamp(value, MinSize, MaxSize);
                _particleSystem = GetComponent<ParticleSystem>();
                _particleSystem.emissionRate = 10 * _scale;
                _particleSystem.startLifetime = 10 * _scale;
            }
        }
    }
}
