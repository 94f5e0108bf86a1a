/*
 * A meat that keeps a live count and animates between walking and swimming. It pushes itself along
 * its own left side, that is along negative right. Physics ground checks set whether it walks or
 * swims, and Update blends the animations from that result. Once it has taken any damage, both its
 * movement and its animation stop for good.
 */
using System;
using Assets.Code.GameLogic.Audio;
using Assets.Code.Generic;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.Foods
{
    public class Shrimp : Meat
    {
        public static int Amount;

        private bool _isGrounded;
        private bool IsDead;

        private Animation Animation;

        private float updateTime;

        public override void TakeDamage(float damage, LivingEntity attacker, LivingEntity.DamageType type)
        {
            base.TakeDamage(damage, attacker, type);

            // After this, Update and FixedUpdate return at once, so damage of any amount ends all
            // movement.
            IsDead = true;
            Animation.Stop();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Amount--;
        }

        protected override void Start()
        {
            base.Start();
            Amount++;
            Animation = GetComponent<Animation>();
        }

        protected override void Update()
        {
            base.Update();
            if (IsDead)
                return;

            // The animation work is throttled. Once the timer passes 0.1 it drops by 0.2, leaving
            // it near -0.1, so after the first blend the blends repeat about every 0.2 seconds.
            updateTime += Time.deltaTime;

            if (updateTime > 0.1f)
            {
                if (Dead)
                {
                    Animation.Stop();
                    return;
                }

                float mult = 0.5f + Magnitude;
                Animation.Blend("Walk", _isGrounded ? 1 : 0);
                Animation.Blend("Swim", _isGrounded ? 0 : 1);
                // Smaller shrimp paddle faster. With Magnitude 1 and Scale 0.5, mult is 1.5 and
                // the speed is 0.5 + 1.5 / 1.5 = 1.5.
                Animation["Swim"].speed = 0.5f + (mult/(3*Scale));

                updateTime -= 0.2f;
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (rigidbody == null)
                return;

            // On a client, only the copy this instance has authority over runs the movement.
            if (!hasAuthority)
                if (CustomNetworkManager.IsClient)
                    return;
            if (IsDead)
                return;

            // Random.Range(0, 100) returns 0 to 99, so only 96 to 99 pass and the ground is
            // rechecked in about 4 of every 100 steps. Between rechecks the last result is kept.
            if (Random.Range(0, 100) > 95)
            {
                RaycastHit hit;
                // The ray looks straight down, 0.5 + 0.5 × Scale long, and hits only layer 8
                // through the 256 mask.
                if (Physics.Raycast(new Ray(transform.position, transform.up*-1), out hit,
                    0.5f + 0.5f*Scale, 256))
                    _isGrounded = true;
                else
                    _isGrounded = false;
            }

            if (_isGrounded)
            {
                // On the ground it crawls. In water it moves at half that sideways push, sinks,
                // and tumbles around world forward.
                rigidbody.AddForce(transform.right*-0.2f, ForceMode.VelocityChange);
            }
            else
            {
                rigidbody.AddForce(transform.right*-0.1f
                                   + Vector3.down*0.2f, ForceMode.VelocityChange);
                rigidbody.AddTorque(Vector3.forward);
            }
        }
    }
}
