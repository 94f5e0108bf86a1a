/*
 * A meat that flies. Its count is kept from Awake to OnDestroy. In each physics step it either
 * rests or flies around the point where it started, and it switches between the two at random. It
 * stops moving while anything is in Bitten, and it has no velocity at or below just above the
 * water level.
 */
using System;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.Things.Foods;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.Insects
{
    public class Insect : Meat
    {
        public enum Act
        {
            Fly,
            Idle
        }

        /// <summary>
        /// Counted in Awake rather than Start, unlike the other counted foods.
        /// </summary>
        public static int Amount;

        public Act act;

        private Animation _animation;

        /// <summary>
        /// Set in Start. Flying steers back toward this point.
        /// </summary>
        public Vector3 spawn;

        protected override void Awake()
        {
            base.Awake();
            Amount++;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Amount--;
        }

        protected override void Start()
        {
            base.Start();
            spawn = transform.position;

            _animation = GetComponent<Animation>();
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // Offline it always runs. In a networked game, only the copy with authority moves the
            // insect.
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
                if (!hasAuthority)
                    return;

            // While it is held by a bite, all of its own movement is skipped.
            if (Bitten.Count > 0)
                return;

            IsAboveWaterLevel = transform.position.y > WaterLevel + 0.1f;
            // If it is not more than 0.1 above WaterLevel, its velocity is cleared in every step.
            if (!IsAboveWaterLevel)
                rigidbody.velocity = Vector3.zero;

            Vector3 force;
            switch (act)
            {
                case Act.Idle:
                    _animation.Blend("Fly", 0);
                    _animation.Blend("Idle", 1);

                    if (IsAboveWaterLevel && rigidbody != null)
                        rigidbody.AddForce(Vector3.down/8, ForceMode.VelocityChange);

                    // Only a roll of 99 passes, so each step has a 1 in 100 chance to switch to
                    // flying. Switching back below works the same way.
                    if (Random.Range(0, 100) > 98)
                        act = Act.Fly;

                    break;
                case Act.Fly:
                    _animation.Blend("Idle", 0);
                    _animation.Blend("Fly", 1);
                    // It points toward spawn with a sideways part, so it circles around that
                    // point. Exactly at spawn the normalized vector is zero, and only the sideways
                    // push is left.
                    force = (spawn - transform.position).normalized + transform.right*0.3f;
                    rigidbody.AddForce(force*Time.fixedDeltaTime*2, ForceMode.VelocityChange);

                    // Rolls of 91 to 99 pass, so about 9 steps in 100 add a random spin around the
                    // vertical axis.
                    if (Random.Range(0, 100) > 90)
                        rigidbody.AddTorque(Vector3.up*Random.Range(-1f, 1f), ForceMode.VelocityChange);

                    if (Random.Range(0, 100) > 98)
                        act = Act.Idle;

                    break;
            }
        }

        /// <summary>
        /// Empty on purpose, so the inherited ApplyGravity does nothing for insects.
        /// </summary>
        protected override void ApplyGravity()
        {
        }
    }
}
