/*
 * Drives a baby sea turtle that swims in water and walks on ground found below it above the water
 * level. FixedUpdate sets IsWalking from a downward ray and stores the hit. When the state
 * changes, it resizes the collider and reapplies drag. The animation, propulsion, gravity and
 * torque methods all branch on IsWalking. Force and turning are pulsed by the playing clip's time,
 * so the turtle moves in strokes or steps. Start links Adult before base start-up and reapplies
 * drag after three seconds.
 */
using Assets.Code.Maps;
using Assets.Code.Things;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class BabySeaTurtle : Baby
    {
        /// <summary>
        /// Copied into AdultFish in Start, before base.Start() runs.
        /// </summary>
        public SeaTurtle Adult;
        /// <summary>
        /// True while the ground ray in FixedUpdate hits; it selects the walk clip, a fivefold
        /// force, higher drag and no base gravity.
        /// </summary>
        private bool IsWalking;
        /// <summary>
        /// Last ground hit; its normal and distance are read only while IsWalking is true.
        /// </summary>
        RaycastHit hit;
        protected override void Start()
        {
            AdultFish = Adult;
            base.Start();
            // Runs on Map.Instance rather than on this turtle, and DelayAction swallows any
            // exception the delayed SetupDrag throws.
            Map.Instance.StartCoroutine(DelayAction(3f));
        }


        IEnumerator DelayAction(float delay)
        {
            yield return new WaitForSeconds(delay);
            try
            {
                SetupDrag();
            } catch(System.Exception)
            {
            }
        }
        protected override void Update()
        {
            base.Update();
            // While swimming, adds the same cos(time * 5) yaw wobble, 200 degrees or 50 when
            // controlled externally, and eases it in only for non-local players.
            if (IsSwimming)
            {
                Vector3 euler = TargetRotation.eulerAngles;
                if (!IsContolledExternaly)
                    euler.y += Mathf.Cos(Time.time * 5) * 200;
                else
                    euler.y += Mathf.Cos(Time.time * 5) * 50;
                if(!IsMyPlayer)
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(euler),Time.deltaTime);
            }
        }
        protected override void UpdateSwimAnim()
        {
            // targetSW is 0 when not swimming, else 0.25 + Magnitude / MovemSpeed² plus 0.5 when
            // sprinting; Magnitude 2 with MovemSpeed 2 gives 0.75, or 1.25 when sprinting.
            // SwimSpeed eases toward it at 5 * deltaTime per frame in both branches.
            float targetSW = (!IsSwimming ? 0 : 0.25f + Magnitude / MovemSpeed / MovemSpeed+(!IsSprinting?0:0.5f) );
            if (IsWalking)
            {
                Animation.Blend("Idle", 0);
                Animation.Blend("Swim",0);
                SwimSpeed += (targetSW - SwimSpeed) * Time.deltaTime * 5;
                Animation.Blend("Walk", 1);
                // Walk speed is 0.75 when swimming plus 0.5 when sprinting, divided by 1 + Scale /
                // 3; a sprint at Scale 3 gives 1.25 / 2 = 0.625.
                Animation["Walk"].speed = ((!IsSwimming ? 0 : 0.75f) + (!IsSprinting ? 0 : 0.5f))/ (1 + Scale / 3)*SwimAnimSpeedModifier;

                Quaternion spineRotation = Quaternion.AngleAxis(TargetRotation.eulerAngles.y, hit.normal);
                Quaternion surfaceRotation = Quaternion.FromToRotation(Vector3.up,hit.normal);
                Quaternion endValue = spineRotation * surfaceRotation;
                // Sinks the model along the negative normal by 0.7 of the ground distance, and
                // tilts it to the ground pose with the same -90 degree yaw offset used in water.
                Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition, -hit.normal  *hit.distance*0.7f, Time.deltaTime);
                Animation.transform.rotation = Quaternion.Lerp(Animation.transform.rotation, endValue*Quaternion.Euler(0,-90,0),Time.deltaTime);
            }
            else
            {
                // Adds 0.75 to the Swim weight while an Action object exists and is active.
                float actionBlend = (Action == null || !Action.gameObject.activeSelf) ? 0 : 0.75f;
                Animation.Blend("Walk", 0);
                SwimSpeed += (targetSW - SwimSpeed) * Time.deltaTime *5;
                Animation.Blend("Idle",1-SwimSpeed);
                Animation.Blend("Swim",SwimSpeed+ actionBlend);
                Animation["Swim"].speed = (1+SwimSpeed+(!IsSprinting?0:2)) / (1 + Scale / 3) * SwimAnimSpeedModifier;

                Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition, Vector3.zero, Time.deltaTime);
                Animation.transform.localRotation = Quaternion.Lerp(Animation.transform.localRotation, Quaternion.Euler(0, -90, 0), Time.deltaTime);
            }
        }
        protected override void OnAttemptToSwim()
        {
            if (IsSwimming)
            {
                // Walking multiplies the force by 5 on top of the sprint factor. Energy is reduced
                // before the clip-time pulse below, so the drain does not depend on the stroke
                // phase.
                float force = Fish.DragBoost * Fish.GlobalFishSpeed * CurrentSpeed *(!IsSprinting? 1 : 2 * (0.5f + Energy) * (Mathf.Clamp(_scale, 0.7f, 1.3f))) * TotalSpeedModfier*(!IsWalking?1: 5);
                if (IsSprinting)
                    Energy -= force;
                if (!IsWalking)
                {
                    // Swim time % 3 gives a factor from 0 to 3. Walk time % 0.4 * 3 is clamped to
                    // 1: 0.5 s gives 0.1 * 3 = 0.3, and the factor stays at 1 for the last 0.067 s
                    // of each 0.4 s step.
                    force *= Animation["Swim"].time % 3;
                }
                if(IsWalking)
                {
                    force *= Mathf.Clamp01(Animation["Walk"].time%0.4f*3);
                }
                rigidbody.AddRelativeForce(GoVector * force * FixedDeltaTime() * 500 * (1 - Slow), ForceMode.Acceleration);
            }
        }
        protected override void SetupDrag()
        {
            // Drag is 0.75 when swimming and 4 when walking, times Fish.DragBoost, so a walking
            // turtle loses speed quickly.
            float drag = !IsWalking ? 0.75f : 4f;
            GetComponent<Rigidbody>().drag = drag * Fish.DragBoost;
            GetComponent<Rigidbody>().angularDrag = drag*Fish.DragBoost;
        }
        protected override void ApplyGravity()
        {
            // Walking turtles skip base gravity; the pull in FixedUpdate holds them to the ground
            // instead.
            if (!IsWalking)
            {
                base.ApplyGravity();
            }
        }
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // On a networked instance without authority, the ground check and the swim trigger
            // below are skipped.
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
                if (!hasAuthority)
                {
                    return;
                }
            bool wasWalking = IsWalking;
            IsWalking = false;
            // The ray starts at the pivot and is 1.7 * Scale long. A hit farther than 0.7 * Scale
            // adds a downward pull of 1, so at Scale 1, ground between 0.7 and 1.7 below draws the
            // turtle in.
            if (IsAboveWaterLevel)
                if (Physics.Raycast(transform.position, Vector3.down, out hit, 1.7f * Scale,
                        layerMask))
                {
                    IsWalking = true;
                }
            if (IsWalking && hit.distance > 0.7f * Scale)
            {
                rigidbody.AddForce(Vector3.down,ForceMode.Acceleration);
            }
            // Only a change of state resizes the collider, so the radius alternates between the
            // same two values.
            if (wasWalking != IsWalking)
            {
                if (IsWalking)
                {
                    GetComponent<CapsuleCollider>().radius *= 0.5f;
                }
                else
                {
                    GetComponent<CapsuleCollider>().radius *= 2f;
                }
                SetupDrag();
            }
            // A non-local turtle is set swimming on any physics step where Chance(20) passes.
            if(Chance(20)&&!IsMyPlayer)
            {
                IsSwimming = true;
            }
        }
        protected override void DodgeObtacle()
        {
            // On about 70% of calls, casts a forward ray jittered by -1 to 1 per axis, of length
            // 2.5 * Scale + 1 + Magnitude, and on a hit turns twice by up to 10 degrees toward the
            // hit normal.
            if (UnityEngine.Random.Range(0f, 100f) < 70f)
            {
                RaycastHit hit1;
                if (Physics.Raycast(new Ray(Position, Forward + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)))
                    , out hit1, 2.5f * Scale + 1 + Magnitude,
                        layerMask))
                {
                    Vector3 normal = hit1.normal;
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.up), 10);
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.down), 10);
                }
            }
        }
        protected override void RotateToTargetFree()
        {
            // When RigidControll is off, clears spin and strips roll from the target at 3 *
            // deltaTime degrees per call, 0.85 of that unless controlled externally.
            if (RigidControll)
                return;
            {
                rigidbody.angularVelocity = Vector3.zero;
                Vector3 euler = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(euler.x, euler.y,0)), 3 * Time.deltaTime * (!IsContolledExternaly ? 0.85f : 1f));
            }
            // The final turn is limited to deltaTime * swimBoost * RotationSpeed degrees, so it
            // comes in pulses tied to clip time; at MediumDetail, an extra lerp by deltaTime / 3
            // runs first.
            float swimBoost = 1;
            if (!IsWalking)
                swimBoost *= Animation["Swim"].time%3;
            if (IsWalking)
                swimBoost *= (Animation["Walk"].time%0.4f)*3;
            if (MediumDetail)
                rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime/3));
            rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation, Time.deltaTime * swimBoost * RotationSpeed));
        }
        protected override void TorqueRigid()
        {
            // Uses the same pulsed boost. Walking aligns the target to the ground normal, and in
            // water the target drifts toward the current rotation. Torque is skipped when current
            // and target axes are within about 17 degrees of perpendicular.
            float swimBoost = 1;
            if (!IsWalking)
                swimBoost *= Animation["Swim"].time%3;
            if (IsWalking)
                swimBoost *= (Animation["Walk"].time % 0.4f) * 3;
            if (IsWalking)
            {
                Vector3 euler = TargetRotation.eulerAngles;
                Quaternion surfaceRotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                TargetRotation = Quaternion.AngleAxis(euler.y, hit.normal) * surfaceRotation;
            }
            else
            {
                TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, FixedDeltaTime() * 2);
            }
            if (Mathf.Abs(Vector3.Dot(Forward, TargetRotation * Vector3.forward)) > 0.3f)
            rigidbody.AddTorque(
                (Vector3.Cross(transform.forward, TargetRotation * Vector3.forward)*swimBoost) *
                5 *Fish.DragBoost/ Scale, ForceMode.Acceleration);
            if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.3f)
                rigidbody.AddTorque(
                    (Vector3.Cross(transform.up, TargetRotation * Vector3.up)*swimBoost) *
                    5 * Fish.DragBoost/ Scale, ForceMode.Acceleration);
        }
        protected override void RandomMovement(float ACTION = 1)
        {
            base.RandomMovement(ACTION);
            if (IsWalking && Chance(30))
            {
                // While walking, when Chance(30) passes, turns up to 15 degrees toward a fixed
                // world point.
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(new Vector3(1024,1024,0)- Position), 15);
            }
        }

        private void UNetVersion()
        {
        }

        /// <summary>
        /// Writes only what the base class writes, so IsWalking and hit are not sent here.
        /// </summary>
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
