/*
 * An octopus body that swims by forward pushes and turns by setting the rigidbody's rotation
 * directly. Update blends its swim animation every 0.03 s, holds its mouth open while an action is
 * shown, and, for its own player, turns toward TargetRotation. FixedUpdate randomly varies
 * TurnSpeed. Movement either struggles against biters or levels its heading, then applies the swim
 * push that costs energy when sprinting. RandomMovement toggles swimming and turns it toward a mix
 * of random directions and Home.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Octopuses
{
    public class Octopus : LivingEntity
    {
        public OctopusFace Face;
        private float updateTime;
        private float SwimSpeed;
        /// <summary>
        /// Turn rate multiplier for the player's own turning, kept within 1 to 5 by FixedUpdate.
        /// </summary>
        private float TurnSpeed = 1f;

        protected override void Update()
        {
            base.Update();

            updateTime += Time.deltaTime;

            if (updateTime > 0.03f)
            {
                if (Dead)
                {
                    Animation.Stop();
                    // Returning here also skips the mouth blend and the turning for this frame.
                    return;
                }

                if (MediumDetail)
                {
                    // The ratio is not clamped; at full speed it is 1, so Idle fades out entirely.
                    // Example: Scale 1 gives Swim speed 0.5 + 1/5 = 0.7, or 1.5 when sprinting.
                    float swim = Magnitude/MovemSpeed;
                    SwimSpeed = Mathf.Lerp(SwimSpeed, swim, Time.deltaTime*10);
                    Animation.Blend("IdleWater", 1f - SwimSpeed);
                    Animation.Blend("Swim", SwimSpeed);
                    Animation["Swim"].speed = 0.5f + SwimSpeed/(3f + Scale*2f) + (IsSprinting ? 0.8f : 0);
                }
                // Subtracting instead of resetting keeps leftover time, but each frame still runs
                // at most one tick.
                updateTime -= 0.03f;
            }
            if (MediumDetail)
            {
                if (HasOpenMouthAnimation)
                {
                    // While the action object is shown, the mouth is fully blended and frozen at
                    // MouthStrenght/2 seconds; otherwise it fades out and plays normally.
                    bool attacking = Action != null && Action.gameObject.activeSelf;
                    Animation.Blend("OpenMouth", attacking ? 1 : 0);
                    Animation["OpenMouth"].speed = attacking ? 0 : 1;
                    if (attacking) Animation["OpenMouth"].time = MouthStrenght/2;
                }
            }
            if (IsMyPlayer && !Stunned && !Dead && Bitten.Count == 0)
            {
                RotateToTargetFree();
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            if (CustomNetworkManager.IsClient||CustomNetworkManager.IsServer)  {if (!hasAuthority) return;}

            // In about 5% of fixed steps TurnSpeed moves by up to ±2, clamped to 1 to 5.
            if (UnityEngine.Random.Range(0f, 100f) < 5)
            {
                TurnSpeed = Mathf.Clamp(TurnSpeed + UnityEngine.Random.Range(-2.0f, 2.0f), 1f, 5f);
            }
        }

        protected virtual void RotateToTargetFree()
        {
            // The blend fraction per frame is deltaTime*(1 + 0.5/Scale)*TurnSpeed, or *6 when
            // externally controlled. Example: deltaTime 0.02, Scale 0.5, TurnSpeed 2 gives 0.08.
            // Angular velocity is zeroed so physics spin does not fight the set rotation.
            rigidbody.MoveRotation(Quaternion.Lerp(transform.localRotation, TargetRotation, Time.deltaTime*(1f + 0.5f/Scale)*(IsContolledExternaly ? 6 : TurnSpeed)));
            rigidbody.angularVelocity = Vector3.zero;
        }

        protected override void Movement()
        {
            base.Movement();

            if (!Stunned && !Dead && !IsAboveWaterLevel)
            {
                if (Bitten.Count > 0)
                {
                    // Destroyed biters are dropped first. The target then drifts toward the
                    // current rotation, so it stops steering while held.
                    Bitten.RemoveAll(thing => thing == null);
                    TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, Time.deltaTime*2);
                    if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation*Vector3.forward)) > 0.3f)
                        rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation*Vector3.forward), ForceMode.VelocityChange);
                    if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation*Vector3.up)) > 0.3f)
                        rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation*Vector3.up), ForceMode.VelocityChange);
                }
                else
                {
                    Vector3 euler = TargetRotation.eulerAngles;

                    // Levels to a fixed 10° pitch (slightly nose down) when not externally
                    // controlled, otherwise keeps its pitch; roll always goes to 0, at 0.85 or 1
                    // degree per call.
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(!IsContolledExternaly ? 10 : euler.x, euler.y, 0)), !IsContolledExternaly ? 0.85f : 1f);
                    Vector3 localVelocity = transform.InverseTransformDirection(rigidbody.velocity);
                    // Removes 10% of the sideways and vertical local velocity each call and adds
                    // the same amount forward.
                    rigidbody.AddRelativeForce(new Vector3(-localVelocity.x, -localVelocity.y, Mathf.Abs(localVelocity.y) + Mathf.Abs(localVelocity.x))*0.1f, ForceMode.VelocityChange);
                }
            }
            if (IsSwimming && !Dead &&!IsAboveWaterLevel)
            {
                // Example: CurrentSpeed 10, sprinting with energy 1 gives a push of 0.105, the
                // same energy cost, and a forward velocity change of 1.575; not sprinting gives
                // 0.0525 and 0.79. At energy 0 the sprint factor falls to 1.5, the same as normal
                // swimming.
                float push = 0.0035f*CurrentSpeed*(IsSprinting ? 3f*(0.5f + Energy/2f) : 1.5f);
                if (IsSprinting) Energy -= push;
                rigidbody.AddRelativeForce(Vector3.forward*push*15f, ForceMode.VelocityChange);
            }
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            // About 1% of calls start swimming and about 3% stop it; turns happen in about
            // 20*Skill percent of calls.
            if (UnityEngine.Random.Range(0f, 100f) < 1)
            {
                IsSwimming = true;
            }
            if (UnityEngine.Random.Range(0f, 100f) < 20*Skill)
            {
                Vector3 euler = TargetRotation.eulerAngles;
                // A random change of up to ±25° in pitch and yaw is mixed with looking at Home by
                // 0.1 - RoamStrenght, then applied halfway.
                TargetRotation = Quaternion.Lerp(TargetRotation,
                    Quaternion.Lerp(
                        Quaternion.Euler(new Vector3(euler.x + UnityEngine.Random.Range(-25f, 25f), euler.y + UnityEngine.Random.Range(-25f, 25f), euler.z)),
                        Quaternion.LookRotation(Home - Position + Vector3.up),
                        0.1f - RoamStrenght), 0.5f);
            }
            if (IsSwimming && UnityEngine.Random.Range(0f, 100f) < 3)
            {
                IsSwimming = false;
            }
        }
        #region UNET
        // ReSharper disable once UnusedMember.Local
        void UNetVersion(){}
		
        #endregion
		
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
