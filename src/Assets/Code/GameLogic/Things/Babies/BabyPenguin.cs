/*
 * Drives a baby penguin that swims in water and stands or walks on ground above the water level.
 * Each physics step, FixedUpdate casts a ray down to set Standing and store the ground hit. When
 * Standing changes, it resizes the collider and reapplies drag. UpdateSwimAnim, OnAttemptToSwim,
 * ApplyGravity, SetupDrag and TorqueRigid all branch on Standing, and they use the stored hit's
 * point and normal to pose and tilt the body on slopes. Confront records a first penguin friend,
 * which RandomMovement walks toward while standing.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Things;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Babies
{
    public class BabyPenguin : Baby
    {
        private AirBreathing breathing;
        /// <summary>
        /// Set only by Confront, to the first other BabyPenguin met, and never cleared in this
        /// class; RandomMovement steers toward it while standing.
        /// </summary>
        private BabyPenguin Friend;
        /// <summary>
        /// True while the downward ray in FixedUpdate finds ground above the water level; it
        /// selects the -Stand or -Swim clips, the propulsion path, drag and gravity.
        /// </summary>
        private bool Standing;
        /// <summary>
        /// Countdown in seconds for a random idle clip; while it is above zero the Idle-Stand
        /// cross-fade is held off so the random clip can play.
        /// </summary>
        private float RandomTime;
        /// <summary>
        /// Last ground hit from FixedUpdate; UpdateSwimAnim and TorqueRigid read its point and
        /// normal only while Standing is true.
        /// </summary>
        private RaycastHit hit;
        protected override void Start()
        {
            base.Start();
            breathing = GetComponent<AirBreathing>();
            // Restricts the OpenMouth clip to the bones under the head's grandparent, so it can
            // mix over the body animation.
            Animation["OpenMouth"].AddMixingTransform(_head.transform.parent.parent);
        }
        protected override void Update()
        {
            base.Update();
            // While swimming, adds a yaw wobble of cos(time * 5) times 200 degrees, or 50 when
            // controlled externally, and eases TargetRotation toward it by Time.deltaTime; the
            // local player's target is left alone.
            if (IsSwimming)
            {
                Vector3 euler = TargetRotation.eulerAngles;
                if (!IsContolledExternaly)
                    euler.y += Mathf.Cos(Time.time * 5) * 200;
                else
                    euler.y += Mathf.Cos(Time.time * 5) * 50;
                if (!IsMyPlayer)
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(euler), Time.deltaTime);
            }
        }
        protected override void UpdateSwimAnim()
        {
            // RandomTime counts down every frame in both poses, so a random clip is protected only
            // for its chosen duration.
            RandomTime -= Time.deltaTime;
            float targetSW = (!IsSwimming ? 0 : 0.25f + Magnitude / MovemSpeed / MovemSpeed + (!IsSprinting ? 0 : 0.5f));
            if(Standing)
            {
                if(IsSwimming)
                {
                    if(IsSprinting)
                    {
                        Animation.CrossFade("Run-Stand",0.3f);
                    } else
			{
                        Animation.CrossFade("Walk-Stand", 0.3f);
                    }
                } else if(RandomTime<0)
                {
                    Animation.CrossFade("Idle-Stand", 0.3f);
                    // Integer Range(0,100) returns 0 to 99, so only 96 to 99 pass, a 4% chance per
                    // idle check. The hold time is a product of two ranges, from 0.05 to 3
                    // seconds, and Range(0,3) picks Random0, Random1 or Random2.
                    if(UnityEngine.Random.Range(0,100)>95)
                    {
                        RandomTime = UnityEngine.Random.Range(0.5f,3f)*UnityEngine.Random.Range(0.1f, 1f);
                        Animation.CrossFade("Random"+UnityEngine.Random.Range(0,3)+"-Stand",0.3f);
                    }
                }
                // Builds the ground pose as the yaw about the surface normal times the tilt from
                // world up onto that normal, the same composition TorqueRigid uses for its target.
                Quaternion spineRotation = Quaternion.AngleAxis(TargetRotation.eulerAngles.y, hit.normal);
                Quaternion surfaceRotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                Quaternion endValue = spineRotation * surfaceRotation;
                // Eases the model toward the ground hit point converted into local space, and its
                // rotation toward the ground pose plus the fixed 90 degree yaw offset that the
                // water branch also uses.
                Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition, transform.InverseTransformPoint(hit.point), Time.deltaTime);
                Animation.transform.rotation = Quaternion.Lerp(Animation.transform.rotation, (endValue* Quaternion.Euler(0, 90, 0)), Time.deltaTime*3);
            } else
	    {
                if(IsSwimming)
                {
                    Animation.CrossFade("Walk-Swim",0.3f);
                } else
		{
                    Animation.CrossFade("Idle-Swim",0.3f);
                }
                // Off the ground, the model eases back to the root's origin and the same 90 degree
                // yaw.
                Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition,Vector3.zero,Time.deltaTime);
                Animation.transform.localRotation = Quaternion.Lerp(Animation.transform.localRotation, Quaternion.Euler(0, 90, 0), Time.deltaTime);
            }
            // Example: swimming and sprinting at Scale 3 with modifier 1 gives (1.5 + 2) / (1 + 1)
            // = 1.75. When not swimming the speed is 0, which freezes the walk clips.
            float SwimmingAnimationSpeed = ((!IsSwimming ? 0 : 1.5f)+ (!IsSprinting ? 0 : 2.0f)) / (1+Scale/3) * SwimAnimSpeedModifier;
            Animation["Walk-Stand"].speed = SwimmingAnimationSpeed;
            Animation["Run-Stand"].speed = SwimmingAnimationSpeed;
            Animation["Walk-Swim"].speed = SwimmingAnimationSpeed;
        }
        protected override void OnAttemptToSwim()
        {
            if (IsSwimming)
            {
                // Sprinting scales the force by 2 * (0.5 + Energy) * Scale clamped to 0.7..1.3.
                // The last factor is 2 in water or 3 * Scale on ground. Energy then drops by the
                // full force, so faster sprints drain it faster.
                float force = Fish.DragBoost * Fish.GlobalFishSpeed * CurrentSpeed * (!IsSprinting ? 1 : 2 * (0.5f + Energy) * (Mathf.Clamp(_scale, 0.7f, 1.3f))) * TotalSpeedModfier*(!Standing ? 2f : 3*Scale);
                if (IsSprinting)
                    Energy -= force;
                if (!Standing)
                    rigidbody.AddRelativeForce(GoVector * force * FixedDeltaTime() * 500 * (1 - Slow), ForceMode.Acceleration );
                if (Standing)
                {
                    // On ground the force is halved, then cut to 0.36 of that when walking; at
                    // Scale 1 walking gives 3 * 0.5 * 0.36 = 0.54, against 2 in water. It is
                    // applied in world space along the model's negative X axis, which follows the
                    // ground pose set in UpdateSwimAnim.
                    force *= 0.5f;
                    if (!IsSprinting)
                        force *= 0.36f;
                    rigidbody.AddForce(Animation.transform.rotation * -Vector3.right * force * FixedDeltaTime() * 500 * (1 - Slow), ForceMode.Acceleration);

                }
            }else if(Standing)
            {
                // Standing still without RigidControll removes 10% of the velocity per call,
                // braking the penguin on land.
                if(!RigidControll)
                    rigidbody.velocity *= 0.9f;
            }
        }
        protected override void SetupDrag()
        {
            // Drag and angular drag are 0.75 in water and 1 on ground, both times Fish.DragBoost;
            // FixedUpdate reruns this whenever Standing changes.
            float drag = !Standing ? 0.75f : 1f;
            GetComponent<Rigidbody>().drag = drag * Fish.DragBoost;
            GetComponent<Rigidbody>().angularDrag = drag * Fish.DragBoost;
        }
        protected override void ApplyGravity()
        {
            // Replaces the base gravity: only a penguin above the water level and not standing
            // gets a constant downward acceleration of 1.
            if (!Standing && IsAboveWaterLevel)
            {
                if (rigidbody != null)
                {
                    rigidbody.AddForce(Vector3.down,ForceMode.Acceleration);
                }
            }
        }
        protected override void SeekFood()
        {
            base.SeekFood();
        }
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // On a networked instance without authority the ground check is skipped, so Standing
            // and hit keep their last values; offline, every instance runs it.
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
                if (!hasAuthority)
                {
                    return;
                }
            bool wasStanding = Standing;
            Standing = false;
            // The ray starts one unit above the pivot and is 1 + Scale long, so at Scale 1 ground
            // counts if it lies up to 1 unit below the pivot.
            if (IsAboveWaterLevel)
                if (Physics.Raycast(transform.position+Vector3.up, Vector3.down, out hit, 1 + 1 * Scale,
                        layerMask))
            {
                Standing = true;
            }
            // When the ground is more than 1 + 0.5 * Scale down the ray (0.5 below the pivot at
            // Scale 1), a 0.3 downward pull keeps the penguin on it.
            if(Standing&&hit.distance>1+0.5f*Scale)
            {
                rigidbody.AddForce(Vector3.down * 0.3f, ForceMode.Acceleration);
            }
            // Only a change of state resizes the collider, so halving on landing and doubling on
            // leaving keep the radius switching between the same two values.
            if(wasStanding!=Standing)
            {
                if (Standing)
                {
                    GetComponent<CapsuleCollider>().radius *= 0.5f;
                } else
                {
                    GetComponent<CapsuleCollider>().radius *= 2f;
                }
                SetupDrag();
            }
        }
        protected override void DodgeObtacle()
        {
            // Checks for obstacles on about 70% of calls, in a forward direction jittered by -1 to
            // 1 per axis.
            if (UnityEngine.Random.Range(0f, 100f) < 70f)
            {
                RaycastHit hit1;
                if (Physics.Raycast(new Ray(Position, Forward + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)))
                    , out hit1, 2.5f * Scale + 1 + Magnitude,
                        layerMask))
                {
                    Vector3 normal = hit1.normal;
                    // Turns the target up to 10 degrees toward the hit normal with world up, then
                    // another 10 with world down, steering away from the obstacle.
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal,Vector3.up), 10);
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.down), 10);
                }
            }
        }
        protected override void RotateToTargetFree()
        {
            // When RigidControll is off, clears spin and strips roll from the target at 3 *
            // deltaTime degrees per call, 0.85 of that unless controlled externally. It then moves
            // the body toward the target by a 5 * deltaTime lerp.
            if (RigidControll)
                return;
            rigidbody.angularVelocity = Vector3.zero;
            Vector3 euler = TargetRotation.eulerAngles;
            TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(euler.x,euler.y, 0)), 3 * Time.deltaTime * (!IsContolledExternaly ? 0.85f : 1f));
            rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime*5));
        }
        protected override void TorqueRigid()
        {
            // swimBoost follows clip time: Walk-Swim time % 3 gives 0 to 3, and Walk-Stand time %
            // 0.4 * 3 gives 0 to 1.2, so the torque pulses with each stroke or step.
            float swimBoost = 1;
            if (!Standing)
                swimBoost *= Animation["Walk-Swim"].time%3;
            if(Standing)
                swimBoost *= Animation["Walk-Stand"].time % 0.4f*3;
            if (Standing)
            {
                Vector3 euler = TargetRotation.eulerAngles;
                Quaternion surfaceRotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                // Keeps the heading about the ground normal and tilts onto the slope.
                TargetRotation = Quaternion.AngleAxis(euler.y, hit.normal) * surfaceRotation;
            } else
            {
                // In water, the target drifts toward the current rotation, so it decays unless
                // other code keeps setting it.
                TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, FixedDeltaTime() * 2);
            }
            // Each torque uses the cross product of current and target axes, whose length is the
            // sine of the angle between them, scaled by 5 * DragBoost and divided by Scale. It is
            // skipped when the axes are within about 17 degrees of perpendicular (|dot| at most
            // 0.3).
            if (Mathf.Abs(Vector3.Dot(Forward, TargetRotation * Vector3.forward)) > 0.3f)
                rigidbody.AddTorque(
                    (Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * swimBoost) *
                    5 * Fish.DragBoost / Scale, ForceMode.Acceleration);
            if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.3f)
                rigidbody.AddTorque(
                    (Vector3.Cross(transform.up, TargetRotation * Vector3.up) * swimBoost) *
                    5 * Fish.DragBoost / Scale, ForceMode.Acceleration);
        }
        protected override void RandomMovement(float ACTION = 1)
        {
            base.RandomMovement(ACTION);
            // In water, when Chance(10) passes, pitches to -80 degrees (nose up in Unity's
            // convention) if oxygen is below 0.3, or to +80 if it is above 0.9; in between the
            // target is unchanged.
            if(!Standing&&Chance(10))
            {
                Vector3 euler = TargetRotation.eulerAngles;
                if (breathing.Oxygen < 0.3f)
                    TargetRotation = Quaternion.Euler(-80, euler.y, 0);
                else if (breathing.Oxygen > 0.9f)
                    TargetRotation = Quaternion.Euler(80, euler.y, 0);
            }
            if(Standing && Chance(20))
            {
                // On ground with a friend farther than 0.7 units, turns up to 90 degrees toward it
                // and moves; when closer, it stops and goes idle.
                if (Friend != null)
                {
                    if (Vector3.Distance(Position, Friend.Position) > 0.7)
                    {
                        TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Friend.Position - Position), 90);
                        IsSwimming = true;
                    }
                    else
                    {
                        IsSwimming = false;
                        state = State.Idle;
                    }
                }
            }
        }
        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            // Only the first BabyPenguin confronted becomes Friend; later ones are ignored.
            if(Friend==null)
            {
                if(other is BabyPenguin)
                {
                    Friend = other as BabyPenguin;
                }
            }
        }


        private void UNetVersion()
        {
        }

        /// <summary>
        /// Writes only what the base class writes, so Standing, Friend and hit are not sent here.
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
