/*
 * A sea creature that turns its rigidbody toward TargetRotation with torque, pushes itself along
 * GoVector, and blends idle, walk, swim, mouth and sting animations. Update handles animation and
 * the claw and tail follow intensities. FixedUpdate and Movement apply the physics forces, and the
 * AI hooks (RandomMovement, DodgeObtacle, EatTarget, Escape, FindTargetToEat) only adjust
 * TargetRotation, GoVector and the swim flags that those forces read. Hunting and fleeing depend
 * on the other creature's scale compared with 1.5 times its own. _grounded is written by Movement
 * and read by ApplyGravity, so gravity uses the result of the latest Movement call.
 */
using System.Collections;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Libaries.Generic;
using Assets.Code.Maps;
using Assets.Game.Code.Entities.Display;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class Megalograptus : LivingEntity
    {

        /// <summary>
        /// True when a ray along local down hits the layer mask within Scale*0.35, measured in
        /// Movement.
        /// </summary>
        private bool _grounded;
        private string RandomAnim = "Idle0";
        /// <summary>
        /// Time accumulated since the last locomotion blend; the blend runs once this passes 0.03 s
        /// and then resets it to 0.
        /// </summary>
        private float updateTime;
        /// <summary>
        /// Smoothed weight shared between Idle and either Swim or Walk, so the two weights always
        /// add to 1.
        /// </summary>
        private float SwimSpeed;
        /// <summary>
        /// Set by OnActiveCast and counted down in Update; while it is positive, Update skips all
        /// animation work so the Sting clip is not overridden.
        /// </summary>
        private float UpdateAnimationDelay;
        public Transform Head;

        /// <summary>
        /// Claw follow strength, eased toward 1 when free and toward 0 while biting or while an
        /// action is shown.
        /// </summary>
        public FollowTargetRotationDodge ClawL;

        public FollowTargetRotationDodge ClawR;
        /// <summary>
        /// Tail follow strengths are zeroed by OnActiveCast and eased back toward 1 by Update once
        /// the sting delay runs out.
        /// </summary>
        public FollowTargetRotationDodge Tail0;
        public FollowTargetRotationDodge Tail1;

        public FollowTargetRotationDodge Tail2;

        protected override void Start()
        {
            base.Start();
            // With recursive mixing on Head, OpenMouth only drives Head and its children, and on
            // layer 2 it plays over the locomotion clips without replacing them.
            Animation["OpenMouth"].AddMixingTransform(Head, true);
            Animation["OpenMouth"].layer = 2;
            SprintRender.transform.localRotation = Quaternion.Euler(0, -90, 0);
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // In a networked session only the copy with authority applies the steering torque;
            // offline, the code always continues.
            if (CustomNetworkManager.IsClient||CustomNetworkManager.IsServer)  {if (!hasAuthority) return;}

            // Steering stops while stunned, dead or held by any biter.
            if (!Stunned && !Dead && Bitten.Count == 0)
            {
                // The cross product of the current and target axes gives a torque axis whose size
                // falls with the angle between them, so the turn eases off as they line up;
                // yaw/pitch use 60 and roll uses 40.
                if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation*Vector3.forward)) > 0.01f)
                    rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation*Vector3.forward)*60f, ForceMode.Acceleration);
                if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation*Vector3.up)) > 0.01f)
                    rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation*Vector3.up)*40f, ForceMode.Acceleration);
            }
        }

        protected override void Update()
        {
            base.Update();


            // updateTime keeps growing while the sting delay blocks, so the first tick after the
            // delay runs at once.
            updateTime += Time.deltaTime;
            UpdateAnimationDelay -= Time.deltaTime;

            if (UpdateAnimationDelay > 0) return;
            if (updateTime > 0.03f)
            {
                Tail0.Intensity = Mathf.Lerp(Tail0.Intensity, 1, Time.deltaTime*3);
                Tail1.Intensity = Mathf.Lerp(Tail1.Intensity, 1, Time.deltaTime*3);
                Tail2.Intensity = Mathf.Lerp(Tail2.Intensity, 1, Time.deltaTime*3);

                // Returning here also skips the mouth and claw code below, so a dead or stunned
                // creature holds no pose.
                if (Dead||Stunned)
                {
                    Animation.Stop();
                    return;
                }

                if (MediumDetail)
                {
                    // Sprinting picks the Swim clip and otherwise the Walk clip; both targets come
                    // from IsSwimming. Example: swimming at Magnitude equal to MovemSpeed gives
                    // 0.5 + 1/3 = 0.83, or 1.03 when sprinting; when not swimming the target is 0
                    // and the blend returns to Idle.
                    if (IsSprinting)
                    {
                        float swim = IsSwimming? 0.5f + Magnitude/MovemSpeed/3 + (IsSprinting ? 0.2f : 0) : 0;
                        // Moves SwimSpeed by deltaTime*5 of the remaining gap each tick, a smooth
                        // approach instead of a jump.
                        SwimSpeed += (swim - SwimSpeed)*Time.deltaTime*5f;
                        Animation.Blend("Idle", 1f - SwimSpeed);
                        Animation.Blend("Swim", SwimSpeed);
                        Animation.Blend("Walk", 0);
                        // Playback speed rises with blend weight and falls with size. Example:
                        // Scale 1, SwimSpeed 1, sprinting gives 1 + 1/8 + 0.8 = 1.925.
                        Animation["Swim"].speed = 1f + SwimSpeed/(3f+Scale*5f) + (IsSprinting ? 0.8f : 0);
                    }
                    else
                    {
                        float walk = IsSwimming? 0.5f + Magnitude/MovemSpeed/3 + (IsSprinting ? 0.2f : 0) : 0;
                        SwimSpeed += (walk - SwimSpeed)*Time.deltaTime*5f;
                        Animation.Blend("Idle", 1f - SwimSpeed);
                        Animation.Blend("Walk", SwimSpeed);
                        Animation.Blend("Swim", 0);
                        Animation["Walk"].speed = 1f + SwimSpeed/(3f+Scale*5f) + (IsSprinting ? 0.8f : 0);
                    }
                }


                updateTime = 0;
            }

            if (MediumDetail)
            {
                bool actionActive = Action != null && Action.gameObject.activeSelf;
                // While biting, the mouth is held fully open at 0.7 s into OpenMouth with speed 0,
                // and the claws let go of their target.
                if (BittenInto != null)
                {
                    Animation.Blend("OpenMouth", 1);
                    Animation["OpenMouth"].speed = 0;
                    Animation["OpenMouth"].time = 0.7f;
                    ClawL.Intensity = Mathf.Lerp(ClawL.Intensity, 0, Time.deltaTime*3);
                    ClawR.Intensity = Mathf.Lerp(ClawR.Intensity, 0, Time.deltaTime*3);
                }
                else
                {
                    // actionActive is true while the action object is shown; the claws follow only when there
                    // is no action.
                    if(!actionActive)
                    {
                        ClawL.Intensity = Mathf.Lerp(ClawL.Intensity, 1, Time.deltaTime*3);
                        ClawR.Intensity = Mathf.Lerp(ClawR.Intensity, 1, Time.deltaTime*3);
                        Animation.Blend("OpenMouth", 0);
                    }
                    else
                    {
                        ClawL.Intensity = Mathf.Lerp(ClawL.Intensity, 0, Time.deltaTime*3);
                        ClawR.Intensity = Mathf.Lerp(ClawR.Intensity, 0, Time.deltaTime*3);
                    
                        // Inside this branch actionActive is always true, so the mouth is fully
                        // blended, frozen, and placed at MouthStrenght/2 seconds.
                        Animation.Blend("OpenMouth", actionActive ? 1 : 0);
                        Animation["OpenMouth"].speed = actionActive ? 0 : 1;
                        if (actionActive) Animation["OpenMouth"].time = MouthStrenght/2;
                    }
                }

            }
        }

        protected override void Movement()
        {
            // A dead creature gets no forces at all, including those from base.Movement.
            if (Dead) return;
            if (IsMyPlayer && !Stunned)
            {
                if (RigidControll)
                {
                    if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation*Vector3.forward)) > 2.0f)
                        rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation*Vector3.forward)*40f, ForceMode.VelocityChange);
                    if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation*Vector3.up)) > 2.0f)
                        rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation*Vector3.up)*10, ForceMode.VelocityChange);
                }
                else
                {
                    // Group following runs before the roll levelling, so its turn is levelled in
                    // the same call.
                    if (Group != null && !IsContolledExternaly) StayWithGroup();
                    Vector3 euler = TargetRotation.eulerAngles;
                    // Removes roll by turning toward the same pitch and yaw with z = 0, at 0.85
                    // degrees per call, or 0.1 when externally controlled.
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(euler.x, euler.y, 0)), !IsContolledExternaly ? 0.85f : 0.1f);
                    Vector3 localVelocity = transform.InverseTransformDirection(rigidbody.velocity);
                    // Removes 10% of the sideways and vertical local velocity each call and adds
                    // the same amount forward. Example: local velocity (2, -1, 0) gives a change
                    // of (-0.2, 0.1, 0.3).
                    rigidbody.AddRelativeForce(new Vector3(-localVelocity.x, -localVelocity.y, Mathf.Abs(localVelocity.y) + Mathf.Abs(localVelocity.x))*0.1f, ForceMode.VelocityChange);
                }
            }

            RaycastHit hit;
            _grounded = Physics.Raycast(Position, transform.up*-1, out hit, Scale*0.35f, layerMask);

            if (IsSprinting && IsSwimming)
            {
                // Example: CurrentSpeed 1 gives thrust 4, costs 0.008 energy, and adds a velocity
                // change of 2 along the local GoVector.
                float thrust = 4*CurrentSpeed;
                // Sprinting costs energy in proportion to the push: thrust/500 per call.
                Energy -= thrust/500;
                rigidbody.AddRelativeForce(GoVector*thrust/2, ForceMode.VelocityChange);
            }

            // When grounded and swimming, a further push of CurrentSpeed is added, on top of the
            // sprint push if both apply.
            if (_grounded)
            {
                if (IsSwimming)
                {
                    float thrust = 2*CurrentSpeed;
                    rigidbody.AddRelativeForce(GoVector*thrust/2, ForceMode.VelocityChange);
                }
            }
            else
            {
                // When ground is within 1.5*Scale but not close enough to count as grounded, the
                // body is pulled against the surface along the reverse of its normal; with nothing
                // below, it falls at 9 units/s².
                if (Physics.Raycast(Position, transform.up*-1, out hit, Scale*1.5f, layerMask))
                    rigidbody.AddForce(-hit.normal*0.6f, ForceMode.VelocityChange);
                else
                {
                    if(!IsContolledExternaly)TargetRotation.x *= -1;
                    rigidbody.AddForce(Vector3.down*9.0f, ForceMode.Acceleration);
                }
            }

            // The base movement runs last, after this creature's own forces for the call.
            base.Movement();
        }

        /// <summary>
        /// Only acts when farther than Group.Density from Center(): it turns up to 3 degrees per
        /// call toward the center offset by Group.Direction, starts swimming, and copies the
        /// leader's sprint state.
        /// </summary>
        protected virtual void StayWithGroup()
        {
            if (Vector3.Distance(Position, Center()) > Group.Density)
            {
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Center() + Group.Direction - Position, transform.up), 3.0f);
                IsSwimming = true;
                IsSprinting = Group.Leader.IsSprinting;
            }
        }

        /// <summary>
        /// Activity scales how often it starts swimming forward and how often it turns. Each turn
        /// first leans 10% toward the heading reflected off ground within 0.75*Scale, then blends
        /// halfway toward a random change of up to ±25° in pitch and yaw.
        /// </summary>
        protected override void RandomMovement(float ACTION = 1)
        {
            if (Chance(5*Activity))
            {
                IsSwimming = true;
                GoVector = Vector3.forward;
            }
            if (Chance(10*Activity))
            {
                RaycastHit hit;
                if (!IsContolledExternaly && Physics.Raycast(Position, Vector3.down, out hit, Scale*0.75f, layerMask))
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Vector3.Reflect(TargetRotation*Vector3.forward, hit.normal)), 0.1f);
                Vector3 euler = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler.x + Random.Range(-25f, 25f), euler.y + Random.Range(-25f, 25f), euler.z)), 0.5f);
            }
            if (IsSwimming && Chance(10)) IsSwimming = false;
        }

        /// <summary>
        /// When Chance(10) passes, it casts one ray from forward toward local down by a random
        /// amount, with a reach of 1.5*Scale + 1 + Magnitude. On a hit it turns up to 2 degrees
        /// toward facing along the surface normal with up as the up hint, then 2 more with down as
        /// the hint.
        /// </summary>
        protected override void DodgeObtacle()
        {
            RaycastHit hit;
            if (Chance(10)&&Physics.Raycast(new Ray(Position, Vector3.LerpUnclamped(Forward, -transform.up, Random.Range(0f, 1f))), out hit, 1.5f*Scale + 1 + Magnitude, layerMask))
            {
                Vector3 n = hit.normal;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(n, Vector3.up), 2.0f);
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(n, Vector3.down), 2.0f);
                return;
            }
        }

        /// <summary>
        /// The &amp;&amp; binds first: it falls when off the ground and either not sprinting or
        /// below 0.05 energy, and always falls above the water level. Example: sprinting with 0.5
        /// energy off the ground gets no gravity.
        /// </summary>
        protected override void ApplyGravity()
        {
            if (!_grounded && (!IsSprinting||Energy < 0.05f) || IsAboveWaterLevel)
            {
                rigidbody.AddForce(Vector3.down*9.0f, ForceMode.Acceleration);
            }
        }

        /// <summary>
        /// Expects TargetToEat to be set. In a group, a target more than 5 units from the group's
        /// center is dropped and swimming stops.
        /// </summary>
        protected override void EatTarget()
        {
            if (Group != null)
            {
                float dist = Vector3.Distance(TargetToEat.Position, Center());
                if (dist > 5)
                {
                    IsSwimming = false;
                    TargetToEat = null;
                    return;
                }
            }

            // A predator more than 1.5 times its size and within 1 unit makes it back away while
            // turning up to 8 degrees per call to keep facing it, with random swim toggles and
            // turns; any other target is chased forward by the base logic.
            if (TargetToEat is Predator && TargetToEat.Scale > Scale*1.5 && Vector3.Distance(TargetToEat.Position, Position) < 1.0f)
            {
                GoVector = Vector3.back;
                if (Chance(10)) IsSwimming = true;
                if (Chance(10)) IsSwimming = false;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEat.Position - Position, transform.up), 8.0f);
                if (Chance(15 + 10*Skill*Activity))
                {
                    Vector3 euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler.x + Random.Range(-90f, 90f), euler.y + Random.Range(-90f, 90f), euler.z)), 0.5f);
                }
            }
            else
            {
                GoVector = Vector3.forward;
                base.EatTarget();
            }
        }

        protected override void Escape()
        {
            // A threat smaller than 1.5 times its size is faced and backed away from.
            // Random.Range(0, 100) returns 0 to 99, so the bool passed to Cast is true for 49 of
            // the 100 values; larger threats use the base escape moving forward.
            if (TargetToEscape.Scale < Scale*1.5)
            {
                GoVector = Vector3.back;
                IsSwimming = true;
                if (Chance(25))
                    Cast(DamageAction, (Random.Range(0, 100) > 50));
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEscape.Position - Position, transform.up), 3.0f);
                if (Chance(15 + 10*Skill*Activity))
                {
                    Vector3 euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler.x + Random.Range(-90f, 90f), euler.y + Random.Range(-90f, 90f), euler.z)), 0.5f);
                }
            }
            else
            {
                GoVector = Vector3.forward;
                base.Escape();
            }
        }

        /// <summary>
        /// When the base search finds nothing, it takes the first LivingEntity in View smaller than
        /// 1.5 times its own scale that is not another Megalograptus, so the order of thingsIn
        /// decides the pick.
        /// </summary>
        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();
            if (TargetToEat == null && View!=null)
            {
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    ActiveThing thing = View.thingsIn[i];
                    if (thing is LivingEntity && thing.Scale < Scale*1.5f && !(thing is Megalograptus))
                    {
                        TargetToEat = thing;
                        return;
                    }
                }
            }
        }

        public void OnActiveCast()
        {
            // The delay also sets the Sting speed to its inverse, so a 0.5 s delay plays Sting at
            // double speed and 1.5 s at two thirds.
            UpdateAnimationDelay = Random.Range(0.5f, 1.5f);
            Animation["Sting"].speed = (1.0f/UpdateAnimationDelay);
            Animation.Blend("Sting", 1.0f, 0.3f);
            Animation.Blend("Idle", 0.0f);
            Animation.Blend("Swim", 0.0f);
            Animation.Blend("Walk", 0.0f);
            Tail0.Intensity = 0;
            Tail1.Intensity = 0;
            Tail2.Intensity = 0;
            // Only a bitten LivingEntity is affected: 5 s later it is stunned for 10, then takes
            // 20 poison hits 0.5 s apart, from 0 to 9.5 s after the stun, each worth
            // CalculateDamage(Scale*0.5). The coroutines run on Map.Instance, so they are tied to
            // the map object rather than this component.
            if (BittenInto is LivingEntity)
            {
                LivingEntity enemy = BittenInto as LivingEntity;
                // stun and poison
                Map.Instance.StartCoroutine(DelayedAction(5, () =>
                {
                    // Unity's overloaded null check is also true for an enemy destroyed while
                    // waiting, so a removed target is skipped.
                    if (enemy != null)
                    {
                        enemy.Stun(10);
                        for (int i = 0; i < 20; i++)
                        {
                            void Action()
                            {
                                if (enemy != null) DealDamage(enemy, CalculateDamage(Scale*0.5f), DamageType.Poison);
                            }

                            Map.Instance.StartCoroutine(DelayedAction(i*0.5f, Action));
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Waits t seconds of scaled game time, then runs a if it is not null.
        /// </summary>
        private IEnumerator DelayedAction(float t, System.Action a)
        {
            yield return new WaitForSeconds(t);
            if (a != null) a();
        }

        #region UNET
        // ReSharper disable once UnusedMember.Local
        void UNetVersion(){}
		
        #endregion
				
        /// <summary>
        /// Adds no state of its own; serialization passes straight to the base class.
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
