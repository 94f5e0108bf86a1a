/*
 * Food that does not move, because Update and LateUpdate are empty, and slowly grows. FixedUpdate
 * has a 0.6% chance per step to add 0.05 Scale while below 2. Each scale change sets the particle
 * cap to 100*(Scale-0.1), so Scale 1 gives 90, and removes the floater below 0.11. Its experience
 * value is value times Scale clamped to 1–1.5.
 */
using System;
using Assets.Code.GameLogic.Things;
using UnityEngine;

namespace Assets.Code
{
    public class PassiveFloater : Things.Food
    {
        public ParticleSystem mainSystem;

        public float value = 1f;

        public override float GetExpValue()
        {
            return Mathf.Clamp(Scale, 1f, 1.5f) * value;
        }

        protected override void Start()
        {
            base.Start();
            Position = this.transform.position;
            Rotation = this.transform.rotation.eulerAngles;

            OnScale += (f =>
            {
                if (f < 0.11f)
                    Remove();

                mainSystem.maxParticles = (int)(100f * (Scale - 0.1f));
            });
        }

        protected override void LateUpdate()
        {
        }

        protected override void Update()
        {
        }

        protected override void FixedUpdate()
        {
            if (Scale < 2f && UnityEngine.Random.Range(0f, 100f) > 99.4f)
            {
                Scale += .05f;
            }
        }
    }
}
