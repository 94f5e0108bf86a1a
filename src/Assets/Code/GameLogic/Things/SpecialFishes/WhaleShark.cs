/*
 * Predator that never eats, drifts with low drag, caps its own thrust by current speed and turns
 * slowly with roll levelled out. Velocity is bent toward its heading each physics step, and
 * RotateToTargetFree turns the body toward TargetRotation unless RigidControll is set.
 */
using System;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.Things;
using Assets.Code.Things.Foods;
using Assets.Code.Things.SpecialFishes;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class WhaleShark : Predator
    {
        protected override void SetupDrag()
        {
            // Drag and angular drag are both 0.04*DragBoost, and swim clips play at 0.4 speed.
            GetComponent<Rigidbody>().drag = 0.04f*DragBoost;
            GetComponent<Rigidbody>().angularDrag = 0.04f*DragBoost;
            SwimAnimSpeedModifier = 0.4f;
        }

        protected override void OnAttemptToSwim()
        {
            // Cruising thrust applies only below 2*MovemSpeed. Sprinting while swimming allows up
            // to 3*MovemSpeed and costs one fixedDeltaTime of Energy per step.
            if (Magnitude < MovemSpeed*2f && !IsSprinting)
            {
                base.OnAttemptToSwim();
            }
            else if (Magnitude < MovemSpeed*3f && IsSprinting && IsSwimming)
            {
                Energy -= Time.fixedDeltaTime;
                base.OnAttemptToSwim();
            }
        }

        protected override void RedirectVelocity()
        {
            if (GoVector.z < 0)
            {
                // When reversing, velocity drifts toward a unit-speed backward vector.
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, -transform.forward, Time.fixedDeltaTime);
            }
            else
            {
                // Going forward keeps the current speed but aligns it with the heading five times
                // faster.
                rigidbody.velocity = Vector3.Lerp(rigidbody.velocity,
                    transform.forward*rigidbody.velocity.magnitude, Time.fixedDeltaTime*5);
            }
        }

        public override bool CanEatThisTing(LivingEntity thing)
        {
            return false;
        }

        protected override void RotateToTargetFree()
        {
            if (RigidControll) return;
            // Angular velocity is cleared so that only MoveRotation turns the body.
            rigidbody.angularVelocity = Vector3.zero;
            Vector3 euler = TargetRotation.eulerAngles;
            // Roll eases toward zero at 30 degrees per second, or 25.5 when not externally
            // controlled.
            TargetRotation =
                Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(euler.x, euler.y, 0f)),
                    30*Time.deltaTime*(!IsContolledExternaly ? 0.85f : 1f));
            // The turn rate is 90*(0.2 + 0.8/Scale) degrees per second, 36 at Scale 4; in the
            // Killing state this step runs twice.
            if (state == State.Killing)
                rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation,
                    Time.deltaTime * 30f * (0.2f + 0.8f/Scale)*3));
            rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation,
                Time.deltaTime * 30f * (0.2f + 0.8f/Scale) * 3));
            // A final Lerp toward the target by RotationSpeed*0.01*deltaTime.
            rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime*RotationSpeed*0.01f));

        }
    }
}
