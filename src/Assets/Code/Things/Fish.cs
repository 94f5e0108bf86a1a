/*
 * Drives a swimming LivingEntity: physics-based thrust and turning, blending of the swim and mouth
 * animations, schooling with fish of the same type, and a wiggle routine that shakes a held
 * victim. Start sets the shared speed constant from the game mode, drag from the Sail or the
 * static Drag, and turn speeds from difficulty. Each frame Update blends animations and, when the
 * fish is free, turns the rigidbody toward TargetRotation. Movement either torques toward
 * TargetRotation under RigidControll or bends velocity along the facing and adds thrust. SetSail
 * can swap the drag source at any time.
 */
using System;
using System.Collections.Generic;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.Maps;
using UnityEngine;
using UnityEngine.Experimental.UIElements.StyleEnums;
using UnityEngine.Networking;
using UnityEngine.Profiling;

using System.Collections;
using System.Linq;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things.Abilities.Extensions.Passives;
using Assets.Code.GameLogic.Things.Extensions;
using Assets.Code.GameLogic.UI.Settings;
using Random = UnityEngine.Random;


namespace Assets.Code.Things
{
    public class Fish : LivingEntity
    {
        /// <summary>
        /// Accumulates frame time so the dead or stunned check and medium-detail swim blending run
        /// about every 0.03 s.
        /// </summary>
        private float updateTime = 0f;

        /// <summary>
        /// Current swim blend weight, eased toward a goal in UpdateSwimAnim; Idle gets one minus
        /// it.
        /// </summary>
        protected float SwimSpeed = 0;
        /// <summary>
        /// Filled by SetTurnSpeeds during Start; these defaults hold only before then.
        /// </summary>
        private float MinTurnSpeed = 1f, MaxTurnSpeed = 5f;
        /// <summary>
        /// Thrust multiplier set from difficulty in SetTurnSpeeds and applied in _doMovement.
        /// </summary>
        protected float TotalSpeedModfier = 1f;
        [HideInInspector]
        public float SwimAnimSpeedModifier = 1f;
        protected float AnimTranslationSpeedModifier = 1f;

        public Rigidbody NeckRigidbody { get; private set; }
        public CharacterJoint NeckJoint { get; set; }
        
        protected GameObject _head;
        protected Jaw _jaw;

        /// <summary>
        /// Static and shared by every fish; DragBoost scales drag, thrust and wiggle torque alike.
        /// </summary>
        public static float Drag = 0.75f;
        public static float DragBoost = 1.25f;

        /// <summary>
        /// Base thrust factor used in _doMovement, shared by all fish.
        /// </summary>
        protected static float GlobalFishSpeed = 0.0043f;

        public float RotationSpeed = 45f;

        /// <summary>
        /// Seconds added to the duration of every wiggle.
        /// </summary>
        [HideInInspector] public float BonusWiggle;

        
        /// <summary>
        /// When set, its drag replaces the static Drag, its MaxSpeed caps thrust and its steering
        /// settings change turning.
        /// </summary>
        protected Sail Sail;
        /// <summary>
        /// Per-fish random values drawn in Start: the offset in 0 to 1000 and the factor in 0.66 to
        /// 1.33.
        /// </summary>
        protected float RandomOffset;
        protected float RandomOffset2;

        /// <summary>
        /// Handle of the running wiggle, so a new Wiggle stops the old one and at most one runs per
        /// fish.
        /// </summary>
        protected Coroutine wiggleCoroutine;

        /// <summary>
        /// Under the Hold passive the wiggle flips every 0.15 to 0.30 s with seven times the
        /// torque; otherwise it flips every 0.1 s at intensity 1.
        /// </summary>
        public void Wiggle(float time)
        {
            if (wiggleCoroutine != null)
                StopCoroutine(wiggleCoroutine);

            if (Passive is Hold)
                wiggleCoroutine = StartCoroutine(WiggleAnimation(time + BonusWiggle, 0.15f + UnityEngine.Random.Range(0f, 0.15f), 0.01f, 7f));
            else
                wiggleCoroutine = StartCoroutine(WiggleAnimation(time + BonusWiggle, 0.1f, 0.01f, 1f));
        }

        protected override void Start()
        {
            // This static is written by every fish's Start: 0.003 in Survival, else 0.0043.
            GlobalFishSpeed = Assets.Code.GameLogic.UI.Settings.Gameplay.Instance.GameMode == Assets.Code.GameLogic.UI.Settings.Gameplay.Mode.Survival ? 0.003f : 0.0043f;

            SetupDrag();

            base.Start();
            
            _jaw = GetComponentInChildren<Jaw>();
            // The head is taken as the jaw's parent, so without a Jaw child _head stays null and
            // the OpenMouth mixing transform is not added.
            if (_jaw != null)
            {
                _head = _jaw.transform.parent.gameObject;
            }

            if (HasOpenMouthAnimation && _head != null)
                Animation["OpenMouth"].AddMixingTransform(_head.transform);

            SetTurnSpeeds(out MinTurnSpeed, out MaxTurnSpeed);
            
            // Home is the spawn position; RandomMovement later pulls the heading back toward it.
            Home = transform.position;
            RandomOffset = UnityEngine.Random.Range(0f, 1000f);
            RandomOffset2 = UnityEngine.Random.Range(0.66f, 1.33f);
            RecalculateRotationSpeed();
            ResetSprintSfx();
            
            // Whenever the scale changes, the rotation and sprint values are recomputed.
            OnScale += f =>  
            {
                RecalculateRotationSpeed();
                ResetSprintSfx();
            };
        }

        protected virtual void SetupDrag()
        {
            // With a Sail, linear and angular drag are 0.1 × Sail.Drag × DragBoost, so Sail.Drag 5
            // gives 0.625; without one both are 0.75 × 1.25 = 0.9375.
            if (Sail)
            {
                GetComponent<Rigidbody>().drag = 0.1f*Sail.Drag*DragBoost;
                GetComponent<Rigidbody>().angularDrag = 0.1f*Sail.Drag*DragBoost;
            }
            else
            {
                GetComponent<Rigidbody>().drag = Drag*DragBoost;
                GetComponent<Rigidbody>().angularDrag = Drag*DragBoost;
            }
        }

        void ResetSprintSfx()
        {
            if (Scale <= 0.8f)
            {
            }
            else if (Scale <= 1.6f)
            {
            }
        }

        protected virtual void RecalculateRotationSpeed()
        {
            float modifier = 1f;


            switch (Skin)
            {
                case SkinType.Leather:
                    modifier += 0.3f;
                    break;
                case SkinType.Plate:
                    modifier -= 0.3f;
                    break;
            }
        }

        /// <summary>
        /// The checks run in order and a later match overwrites an earlier one: default 0.1/1/0.8,
        /// Harmonic 0.1/0.7/0.5, Normal 0.2/1/1, and any difficulty ordered at or above Health
        /// 0.4/1.5/1.2 (min, max, thrust modifier).
        /// </summary>
        protected virtual void SetTurnSpeeds(out float min, out float max)
        {
            min = 0.1f;
            max = 1f;
            TotalSpeedModfier = 0.8f;

            if (Assets.Code.GameLogic.UI.Settings.Gameplay.Instance.Difficulty == Assets.Code.GameLogic.UI.Settings.Gameplay.Difficult.Harmonic)
            {
                min = 0.1f;
                max = 0.7f;
                TotalSpeedModfier = 0.5f;
            }
            if (Assets.Code.GameLogic.UI.Settings.Gameplay.Instance.Difficulty == Assets.Code.GameLogic.UI.Settings.Gameplay.Difficult.Normal)
            {
                min = 0.2f;
                max = 1f;
                TotalSpeedModfier = 1f;
            }

            if (Assets.Code.GameLogic.UI.Settings.Gameplay.Instance.Difficulty >=
                Assets.Code.GameLogic.UI.Settings.Gameplay.Difficult.Health)
            {
                min = 0.4f;
                max = 1.5f;
                TotalSpeedModfier = 1.2f;
            }
        }
        
        #region Update

        /// <summary>
        /// High-detail fish blend the swim every frame and medium-detail ones only on the 0.03 s
        /// tick. A dead or stunned fish stops its animation on the tick and returns, skipping mouth
        /// and rotation for that frame; between ticks the rest of the method still runs.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            updateTime += Time.deltaTime;

            if (HighDetail)
                UpdateSwimAnim();

            if (updateTime > 0.03f)
            {
                if (Dead || Stunned)
                {
                    Animation.Stop();
                    return;
                }

                if (MediumDetail && !HighDetail)
                    UpdateSwimAnim();

                updateTime = 0;
            }

            // OpenMouth plays while EatDelay is positive; otherwise it is frozen at speed 0 and
            // scrubbed by MouthStrenght, and its weight is 1 only while Action's object is active.
            if (MediumDetail && HasOpenMouthAnimation)
            {
                if (EatDelay > 0)
                {
                    Animation.Blend("OpenMouth", 1f);
                    Animation["OpenMouth"].speed = 1f;
                }
                else
                {
                    bool actionActive = Action != null && Action.gameObject.activeSelf;
                    Animation.Blend("OpenMouth", actionActive ? 1 : 0);
                    Animation["OpenMouth"].speed = 0;

                    // The clip time is MouthStrenght × 0.4 / length; for example strength 1 on a
                    // 0.8 s clip gives 0.5 s.
                    Animation["OpenMouth"].time = MouthStrenght * (0.4f / Animation["OpenMouth"].length);
                }
            }

            // Free turning needs the fish to be alive, unstunned, unbitten and not under rigid
            // control. A nerfed fish turns only while cos(7t) > −0.5, which is two thirds of each
            // 0.9 s cycle.
            if (!Stunned && !Dead && Bitten.Count == 0 && !RigidControll)
            {
                if (rigidbody == null) return;

                if (IsNerfed)
                {
                    if ((Mathf.Cos(Time.time * 7f) > -0.5f))
                        RotateToTargetFree();
                }
                else
                    RotateToTargetFree();
            }

        }

        /// <summary>
        /// With network authority the goal rises with speed: 0.25 + Magnitude / MovemSpeed², plus
        /// 0.5 when sprinting, so Magnitude 2 and MovemSpeed 2 give 0.75, or 1.25 when sprinting.
        /// Without authority the goal is a fixed 0.75. SwimSpeed eases toward the goal at a rate of
        /// 5 per second.
        /// </summary>
        protected virtual void UpdateSwimAnim()
        {
            if (IsNerfed && NerfTime())
                IsSwimming = false;

            float goal;

            if ((CustomNetworkManager.IsClient || CustomNetworkManager.IsServer) && hasAuthority)
                goal = !IsSwimming ? 0 : 0.25f + Magnitude/MovemSpeed/MovemSpeed + (!IsSprinting ? 0 : 0.5f);
            else
                goal = !IsSwimming ? 0 : 0.75f;

            SwimSpeed += (goal - SwimSpeed) * Time.deltaTime * 5;
            Animation.Blend("Idle", 1f - SwimSpeed);

            Animation.Blend("Swim", SwimSpeed);

            // The rate falls with size: SwimSpeed 0.75 at Scale 3 gives 1.75 / 2 = 0.875 times the
            // modifier.
            Animation["Swim"].speed
                = (1 + SwimSpeed + (!IsSprinting ? 0 : 2)) / (1f + Scale / 3f) * SwimAnimSpeedModifier;
        }


        #endregion

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
        }

        /// <summary>
        /// Above the water line while swimming, 4% of steps (rolls 96 to 99 out of 0 to 99) add a
        /// random velocity kick, and TargetRotation drifts toward the direction of travel.
        /// </summary>
        protected override void ApplyGravity()
        {
            base.ApplyGravity();

            if (IsAboveWaterLevel && IsSwimming)
            {
                if (Random.Range(0, 100) > 95f)
                    rigidbody.AddForce(new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)), ForceMode.VelocityChange);
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(rigidbody.velocity), Time.fixedDeltaTime * 3);
            }
        }

        /// <summary>
        /// On a roll above 97 out of 100, and outside corridor maps and Survival, a grouping fish
        /// with no school scans its Branch's visible objects for a fish of exactly the same type.
        /// It founds a school with a fish that has none, or joins that fish's school while it has
        /// fewer than LivingEntityGroup.MAX members.
        /// </summary>
        protected virtual void FindGroupBigDistance()
        {
            if (!Map.Instance.IsKoridor && MakeGroups && Gameplay.Instance.GameMode != Gameplay.Mode.Survival && Random.Range(0f, 100f) > 97f)
            {
                if (Group == null)
                    if (Branch != null)
                    {
                        var list = Branch.ObjectsVisible;


                        // The search ends at the first school joined or made.
                        for (int i = 0; i < list.Count && Group == null; i++)
                        {
                            Fish item = list[i] as Fish;
                            if (item != null && item.GetType() == GetType())
                            {
                                if (item.Group == null)
                                    LivingEntityGroup.CreateGroup(this, item);
                                else if (item.Group.LivingEntityes.Count < LivingEntityGroup.MAX)
                                    item.Group.AddLivingEntity(this);                              
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Angular velocity is zeroed so rotation comes only from MoveRotation. TargetRotation's
        /// roll eases back to 0 at up to 30 degrees per second, or 25.5 unless controlled
        /// externally; a nerfed fish instead rolls toward 180, and during NerfTime it also dips its
        /// pitch by 5.
        /// </summary>
        protected virtual void RotateToTargetFree()
        {
            if (RigidControll || rigidbody == null)
                return;

            rigidbody.angularVelocity = Vector3.zero;

            Vector3 angles = TargetRotation.eulerAngles;

            if (!IsNerfed)
                TargetRotation = Quaternion.RotateTowards(TargetRotation,
                    Quaternion.Euler(new Vector3(angles.x, angles.y, 0)), 30 * Time.deltaTime * (IsContolledExternaly ? 1 : 0.85f));
            else if (NerfTime())
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(angles.x - 5, angles.y, 180)), Time.deltaTime * 0.4f);
            else
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(angles.x, angles.y, 180)), Time.deltaTime * 0.1f);

            // With a rotating Sail the fixed-rate turn is scaled by speed: Magnitude over a third
            // of Sail.MaxSpeed, clamped between RotateOnMoveMin and 1, so a stopped fish turns at
            // the minimum fraction.
            if (Sail && Sail.RotateOnMove)
            {
                if (IsContolledExternaly || state == State.Killing || state == State.Resting)
                    rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation, RotationSpeed*Time.deltaTime*Mathf.Clamp(Magnitude/(Sail.MaxSpeed/3), Sail.RotateOnMoveMin, 1f)));
                else
                    rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime / Mathf.Clamp(_scale, 1, 3)));
            }
            // Without a Sail that rotates on move, the fish turns here.
            else if (IsContolledExternaly || state == State.Killing || state == State.Resting)
                rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation, RotationSpeed * Time.deltaTime / Mathf.Clamp(_scale, 1, 3)));
            else
                rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime / Mathf.Clamp(_scale, 1, 3)));
        }

        /// <summary>
        /// Bones are posed here after animation has been applied. Without a joint, a fish lacking
        /// the OpenMouth animation bends its jaw and head by MouthStrenght. When jointed to a body,
        /// the gape widens with how much larger that body's x scale is than this fish: a difference
        /// of 1 or more gives jaw weight 0.8 and head weight 0.55.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (!Dead && _joint == null && HighDetail)
            {
                if (HasOpenMouthAnimation)
                {

                }
                else
                {
                    if (_jaw != null)
                        _jaw.transform.localRotation = Quaternion.Lerp(_jaw.transform.localRotation,
                            Quaternion.Euler(new Vector3(0, 250, 0)), MouthStrenght * 0.5f);

                    if (_head != null)
                        _head.transform.localRotation = Quaternion.Lerp(_head.transform.localRotation,
                            Quaternion.Euler(new Vector3(0, -60, -180)), MouthStrenght * 0.25f);
                }

            }
            else if(_joint != null && _joint.connectedBody != null)
            {
                if (_jaw != null)
                    _jaw.transform.localRotation = Quaternion.Lerp(_jaw.transform.localRotation,
                        Quaternion.Euler(new Vector3(0, 250, 0)),
                        0.3f + 0.5f * Mathf.Clamp01(_joint.connectedBody.transform.localScale.x - _scale));

                if (_head != null)
                    _head.transform.localRotation = Quaternion.Lerp(_head.transform.localRotation,
                        Quaternion.Euler(new Vector3(0, -60, -180)),
                        0.25f + 0.3f*Mathf.Clamp01(_joint.connectedBody.transform.localScale.x - _scale));

            }
        }

        /// <summary>
        /// The wiggle starts with a half-strength kick in a random direction: Range(0, 1.99)
        /// truncates to 0 or 1, and 0 becomes −1. It then flips direction with double torque each
        /// time the interval runs out, for as long as RigidControll holds and time remains. Torque
        /// is divided by Scale³ clamped to 1..20, so every fish above scale 2.71 gets the same
        /// twist.
        /// </summary>
        private IEnumerator WiggleAnimation(float time, float interval,float largeInterval = 0.01f, float intensity = 1f)
        {
            int direction = (int) UnityEngine.Random.Range(0f, 1.99f);
            if (direction == 0)
                direction = -1;

            float currentInterval = interval;
            float remainingTime = time;

            if (rigidbody != null)
                rigidbody.AddRelativeTorque(0, direction * 500 * intensity * DragBoost / Mathf.Clamp(Scale * Scale * Scale, 1, 20), 0, ForceMode.VelocityChange);

            while(gameObject != null && remainingTime > 0f && RigidControll)
            {
                yield return new WaitForFixedUpdate();

                remainingTime -= Time.fixedDeltaTime;
                currentInterval -= Time.fixedDeltaTime;

                // The sine of the remaining time holds the flip back only near each half second.
                if (Mathf.Abs(Mathf.Sin(remainingTime * 6.28f)) > largeInterval && currentInterval < 0f)
                {
                    direction *= -1;

                    if (rigidbody != null)
                        rigidbody.AddRelativeTorque(0, 1000 * direction * intensity * DragBoost / Mathf.Clamp(Scale * Scale * Scale, 1, 20), 0, ForceMode.VelocityChange);

                    currentInterval = interval;

                    // Each flip while holding a victim under Hold deals 30% of the scale-based
                    // damage, scaled by defence along the direction from _eater to the victim.
                    // About 29% of high-detail hits also spawn blood parented to the victim.
                    if (Passive is Hold &&
                        BittenInto != null)
                    {
                        float damage = CalculateDamage(Scale);

                        damage *= 0.3f;


                        damage *= CalculateDefence(BittenInto.Skin, Mouth, this, BittenInto, (BittenInto.Position - _eater.transform.position).normalized);


                        DealDamage(BittenInto, damage, DamageType.Normal);

                        if (HighDetail && BittenInto as LivingEntity != null && UnityEngine.Random.Range(0, 100) > 70)
                        {
                            var blood = GFX.Instance.Spawn("BloodOP2", BittenInto.transform.position, Quaternion.identity);
                            blood.transform.parent = BittenInto.transform;
                        }
                    }

                }
            }

            // One physics step after the loop ends, the remaining spin is cut to 20%.
            yield return new WaitForFixedUpdate();
            if (rigidbody != null)
                rigidbody.angularVelocity *= 0.2f;
        }

        /// <summary>
        /// Under water, rigid control torques toward TargetRotation; otherwise the fish keeps near
        /// its school and bends its velocity toward its facing. OnAttemptToSwim is reached above
        /// water too, but it adds thrust only below.
        /// </summary>
        protected override void Movement()
        {
            if (rigidbody == null)
                return;

            base.Movement();

            if (Dead || Stunned)
                return;

            if (!IsAboveWaterLevel)
            {
                if (RigidControll)
                    TorqueRigid();
                else if (!RigidControll)
                {
                    if (Group != null && !IsContolledExternaly)
                        StayWithGroup();

                    RedirectVelocity();
                }
            }

            OnAttemptToSwim();
        }

        /// <summary>
        /// Velocity is blended toward the facing at the same speed. Without a Sail 1.5 × step is
        /// turned each step, so a 0.02 s step turns 3%; a Sail uses its SteeringStrenght with
        /// Time.deltaTime instead.
        /// </summary>
        protected virtual void RedirectVelocity()
        {
            if(Sail)
                rigidbody.velocity = rigidbody.velocity * (1 - Time.deltaTime * Sail.SteeringStrenght) + Time.deltaTime * Sail.SteeringStrenght * transform.forward * rigidbody.velocity.magnitude;
            else
                rigidbody.velocity = rigidbody.velocity * (1 - FixedDeltaTime()*1.5f) + FixedDeltaTime()*1.5f * transform.forward * rigidbody.velocity.magnitude;

        }

        /// <summary>
        /// A Sail caps thrust: at or above Sail.MaxSpeed no force is added, and an externally
        /// controlled fish stops swimming.
        /// </summary>
        protected virtual void OnAttemptToSwim()
        {
            if (IsSwimming && !IsAboveWaterLevel)
            {
                if (Sail)
                {
                    if(Magnitude < Sail.MaxSpeed)
                        _doMovement();
                    else if(IsContolledExternaly)
                        IsSwimming = false;
                }
                else
                    _doMovement();
            }
        }

        /// <summary>
        /// The velocity change is DragBoost × GlobalFishSpeed × CurrentSpeed × (2·Energy + 0.3 when
        /// sprinting, else 0.3) × TotalSpeedModfier × step × 500 × (1 − Slow), applied along
        /// GoVector in local space. For CurrentSpeed 1, not sprinting, modifier 1, a 0.02 s step
        /// and no Slow this is 1.25 × 0.0043 × 0.3 × 10 ≈ 0.016. Sprinting drains Energy by 0.3 ×
        /// step × CurrentSpeed.
        /// </summary>
        protected virtual void _doMovement()
        {
            float speed = DragBoost *
                           GlobalFishSpeed * CurrentSpeed * (IsSprinting ? 2f * Energy + 0.3f : 0.3f) * TotalSpeedModfier;

            if (IsSprinting)
                Energy -= 0.3f * FixedDeltaTime() * CurrentSpeed;


            rigidbody.AddRelativeForce(GoVector * speed * FixedDeltaTime() * 500 * (1f-Slow), ForceMode.VelocityChange);
        }

        /// <summary>
        /// TargetRotation drifts toward the present pose. Torque along the cross products pulls the
        /// forward and up axes toward the target, divided by Scale, and is applied only while each
        /// pair of axes is not near perpendicular (|dot| &gt; 0.3).
        /// </summary>
        protected virtual void TorqueRigid()
        {
            TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, FixedDeltaTime()*2f);

            if (Mathf.Abs(Vector3.Dot(Forward, TargetRotation * Vector3.forward)) > 0.3f)
                rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation * Vector3.forward)*2 * DragBoost / Scale, ForceMode.VelocityChange);

            if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.3f)
                rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation * Vector3.up)*5 * DragBoost / Scale, ForceMode.VelocityChange);
        }

        /// <summary>
        /// When Chance(40) passes and the fish is farther than Group.Density from Center() and
        /// nearer the trailing point (Center − Direction) than the leading one, it turns up to (10
        /// + Activity) × 9 degrees toward the leading point and swims.
        /// </summary>
        protected virtual void StayWithGroup()
        {
            if (Chance(40))
                if (Vector3.Distance(Position, Center()) > Group.Density && Vector3.Distance(Position, Center() + Group.Direction) > Vector3.Distance(Position, Center() - Group.Direction))
                {
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation((Center() + Group.Direction - Position)), (10 + Activity) * 9);
                    IsSwimming = true;
                }
        }

        /// <summary>
        /// After the base handling, a grouping fish with no school that meets one of exactly the
        /// same type founds a school with it, or joins that fish's school if it has fewer than 50
        /// members.
        /// </summary>
        public override void Confront(ActiveThing other)
        {
            base.Confront(other);

            if (MakeGroups)
                if (other.GetType() == GetType() && Group == null)
                {
                    Fish item = (Fish) other;

                    if (Group == null)
                    {
                        if (item.Group == null)
                            LivingEntityGroup.CreateGroup(this, item);
                        else if(item.Group.LivingEntityes.Count < 50)
                            item.Group.AddLivingEntity(this);
                    }
                    else
                        if (item.Group != null && item.Group.LivingEntityes.Count + Group.LivingEntityes.Count <= 50)
                        LivingEntityGroup.MergeGroups(Group, item.Group);
                }
        }

        /// <summary>
        /// Killing fish skip every random turn. Nesting fish skip base wandering and the level-out
        /// turn but keep the homeward drift.
        /// </summary>
        protected override void RandomMovement(float ACTION = 1f)
        {
            if (state != State.Killing)
            {
                if (state != State.Nesting)
                {
                    base.RandomMovement(ACTION);

                    if (Chance(5f*Activity))
                    {
                        Vector3 rotation = TargetRotation.eulerAngles;
                        // The level-out turn aims at pitch 15 and yaw ±33 degrees, stepped by a
                        // random 0 to 179 degrees.
                        TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(15, rotation.y + Random.Range(-33, 33), 0)), Random.Range(0,180));
                    }
                }

                if (Chance(20 * Activity))
                {
                    Vector3 rotation = TargetRotation.eulerAngles;
                    // A small random yaw and pitch, divided by Scale, is blended toward looking at
                    // Home with weight 0.3 − RoamStrenght, then TargetRotation moves halfway
                    // there. Adding Vector3.forward keeps the look vector non-zero at Home.
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Lerp(Quaternion.Euler(new Vector3(rotation.x + Random.Range(-5f, 2f) / Scale, rotation.y + Random.Range(-30f, 30f) / Scale, rotation.z)), Quaternion.LookRotation(Home - Position + Vector3.forward),0.3f-RoamStrenght), 0.5f);
                }
            }
        }

        protected override void OnCollisionEnter(Collision collision)
        {
            base.OnCollisionEnter(collision);

            if (MediumDetail)
            {
                // Impacts above 3 units per second play a hit sound scaled by (speed − 3) / 5, so
                // 5.5 gives 0.5.
                if (collision.relativeVelocity.magnitude > 3)
                    Audiomanager.Instance.PlaySoundEffect("Hit_The_Ground", transform.position, (collision.relativeVelocity.magnitude - 3) / 5, false);
            }
        }

        /// <summary>
        /// Swapping the Sail reapplies drag at once.
        /// </summary>
        public void SetSail(Sail sail)
        {
            Sail = sail;

            SetupDrag();
        }

        /// <summary>
        /// Degrees per physics step, shrinking as Scale grows past MinSize: RotationSpeed 45 at
        /// twice MinSize with a 0.02 s step gives 0.45.
        /// </summary>
        public override float FixedRoatationSpeed()
        {
            return (RotationSpeed / (Scale / MinSize) * FixedDeltaTime());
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
