/*
 * Drives a crab creature on top of LivingEntity: physics steps keep it upright and pressed to
 * surfaces, and AI hooks decide where it walks, whom it chases and when it backs off. Movement
 * casts a ray along the crab's local down on each call and sets Grounded. The walk sound,
 * animation blending, walk and jump forces and ApplyGravity all read that flag. Update throttles
 * animation work to ticks over 0.03 seconds and blends idle and walk clips from GoVector and a
 * smoothed SwimSpeed. Dealing or taking damage calls HelpFriendsPls, which turns nearby group
 * members on the other party.
 */
using System;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class Crab : LivingEntity
    {
        /// <summary>
        /// Grows by 0.8 × CurrentSpeed on every AddWalkForce call and is never reset here.
        /// </summary>
        public float LegTime;
        public CrabDamager Damager { get; set; }
        public float cos;

        /// <summary>
        /// Recomputed on each Movement call from a ground ray of length Scale × 0.5. It keeps its
        /// last value once the crab is dead, since Movement returns before the raycast.
        /// </summary>
        [HideInInspector]
        public bool Grounded;
        /// <summary>
        /// Time gathered since the last animation tick. It resets to 0 after each tick over 0.03 s,
        /// so blends run at most about 33 times a second.
        /// </summary>
        private float updateTime;
        /// <summary>
        /// Smoothed walk-animation weight, not a physical speed, eased toward its target in Update.
        /// </summary>
        private float SwimSpeed;
        /// <summary>
        /// Countdown in seconds for the current random idle clip. Once it is below zero, Update
        /// fades that clip out in favor of Idle.
        /// </summary>
        private float RandomAnimTime;
        /// <summary>
        /// Name of the random idle clip in play, one of Idle0 to Idle3.
        /// </summary>
        private string RandomAnim = "Idle0";

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void SetupSwimSound()
        {
            Swim = gameObject.AddComponent<AudioSource>();
            Swim.clip = Resources.Load<AudioClip>("Audio/CrabWalk");
            Swim.loop = true;
            Swim.spatialBlend = 1;
            Swim.dopplerLevel = 1;
            Swim.minDistance = 3;
            Swim.rolloffMode = AudioRolloffMode.Linear;
            // Hearing range grows with size: Scale 1 gives a linear falloff from 3 to 20 units.
            Swim.maxDistance = 10 + 10 * Scale;
            // Starts silent and looping; SetupSwimVolume then raises the volume only while
            // grounded.
            Swim.volume = 0;
            Swim.Play();
        }

        protected override void SetupSwimVolume()
        {
            // Volume follows Magnitude but is zero off the ground. It is capped at a fifth of
            // MaxSwimVolume times the global sound volume.
            Swim.volume = Mathf.Clamp(!Grounded ? 0 : Magnitude, 0,
                MaxSwimVolume * Audiomanager.SoundVolume * 0.2f);
            // Pitch stays at the 0.7 floor until Magnitude passes 6 (0.3 + 6/15) and reaches the
            // 1.5 ceiling at Magnitude 18.
            Swim.pitch = Mathf.Clamp(0.3f + Magnitude / 15, 0.7f, 1.5f);
        }

        protected override void Update()
        {
            base.Update();
            updateTime += Time.deltaTime;
            RandomAnimTime -= Time.deltaTime;

            // Blending runs only once more than 0.03 s has gathered.
            if (updateTime > 0.03f)
            {
                // A dead crab stops every clip and returns before updateTime resets, so this stop
                // repeats every frame.
                if (Dead)
                {
                    Animation.Stop();
                    return;
                }

                if (MediumDetail)
                {
                    // The target weight is 0 unless walking on ground. Otherwise, for example,
                    // Magnitude 2 with MovemSpeed 2 gives 0.5 + 2/2/2 = 1.
                    float target = (IsSwimming && Grounded) ? 0.5f + Magnitude / MovemSpeed / MovemSpeed : 0;
                    // Eases SwimSpeed toward the target at rate 5 per second of elapsed time; a
                    // 0.03 s tick closes about 15% of the gap.
                    SwimSpeed += (target - SwimSpeed) * updateTime * 5;

                    // Idle takes back the weight left over by walking only after the random idle's
                    // countdown ends.
                    if (RandomAnimTime < 0)
                    {
                        Animation.Blend(RandomAnim, 0, 0.5f);
                        Animation.Blend("Idle", 1 - SwimSpeed, 0.5f);
                    }

                    // Each walk clip gets the SwimSpeed weight only when GoVector has more than
                    // 0.3 along its axis, so forward and sideways clips can play together.
                    if (Mathf.Abs(GoVector.z) > 0.3)
                    {
                        Animation.Blend("Walk", SwimSpeed, 0.1f);
                    }
                    else
                    {
                        Animation.Blend("Walk", 0, 0.1f);
                    }

                    if (GoVector.x > 0.3)
                    {
                        Animation.Blend("WalkRight", SwimSpeed, 0.1f);
                    }
                    else
                    {
                        Animation.Blend("WalkRight", 0, 0.1f);
                    }

                    if (GoVector.x < -0.3)
                    {
                        Animation.Blend("WalkLeft", SwimSpeed, 0.1f);
                    }
                    else
                    {
                        Animation.Blend("WalkLeft", 0, 0.1f);
                    }

                    // Clip speed scales with velocity relative to size: Scale 1 and Magnitude 5
                    // give 2.5. A negative GoVector.z plays Walk backwards, while the side clips
                    // use the absolute x.
                    Animation["Walk"].speed = (1 + Magnitude * (0.3f / Scale)) * GoVector.z;
                    Animation["WalkLeft"].speed = (1 + Magnitude * (0.3f / Scale)) * Mathf.Abs(GoVector.x);
                    Animation["WalkRight"].speed = (1 + Magnitude * (0.3f / Scale)) * Mathf.Abs(GoVector.x);
                }

                // Random idle picks need HighDetail and a crab that is not walking.
                if (HighDetail)
                {
                    if (!IsSwimming)
                    {
                        // Integer Random.Range excludes 100, so only 99 passes, about a 1 in 100
                        // chance per tick.
                        if (Random.Range(0, 100) > 98)
                        {
                            // other
                            Animation.Blend("Idle", 0, 0.5f);
                            Animation.Blend("Walk", 0, 0.5f);

                            Animation.Blend("WalkLeft", 0, 0.5f);
                            Animation.Blend("WalkRight", 0, 0.5f);

                            // rand
                            Animation.Blend(RandomAnim, 0, 0.5f);
                            // Range(0, 4) yields 0 to 3, choosing Idle0 through Idle3; the clip
                            // then holds for 2 seconds of RandomAnimTime.
                            RandomAnim = "Idle" + Random.Range(0, 4);
                            Animation.Blend(RandomAnim, 1, 0.5f);
                            RandomAnimTime = 2;
                        }
                    }
                    else
                    {
                        // Walking fades the random idle out at once, without waiting for its
                        // countdown.
                        Animation.Blend(RandomAnim, 0);
                    }
                }

                updateTime = 0;
            }

            // Mouth animation runs every frame, outside the 0.03 s throttle.
            if (MediumDetail)
            {
                AttackAnimation();
            }
        }

        /// <summary>
        /// While EatDelay is positive, OpenMouth plays at normal speed. Otherwise it is frozen at a
        /// time set by MouthStrenght and weighted in only while an active Action object or
        /// BittenInto is present.
        /// </summary>
        protected virtual void AttackAnimation()
        {
            if (EatDelay > 0)
            {
                Animation.Blend("OpenMouth", 1);
                Animation["OpenMouth"].speed = 1;
            }
            else
            {
                bool attack = (Action != null && Action.gameObject.activeSelf) || BittenInto != null;
                Animation.Blend("OpenMouth", attack ? 1 : 0);
                Animation["OpenMouth"].speed = 0;
                // With speed 0 the clip holds the frame at MouthStrenght × 0.8 seconds; strength
                // 0.5 freezes it at 0.4 s.
                Animation["OpenMouth"].time = MouthStrenght * 0.8f;
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // While the crab can move, torque turns its forward and up axes toward TargetRotation.
            // The cross product gives the turn axis and shrinks as the axes align.
            if (!Stunned && !Dead && rigidbody != null)
            {
                // Skipped when the dot product shows the axes within 0.05 of perpendicular.
                if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation * Vector3.forward)) > 0.05f)
                {
                    rigidbody.AddTorque(
                        Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * 120,
                        ForceMode.Acceleration);
                }

                if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.05f)
                {
                    rigidbody.AddTorque(
                        Vector3.Cross(transform.up, TargetRotation * Vector3.up) * 80,
                        ForceMode.Acceleration);
                }
            }
        }

        /// <summary>
        /// Handles steering, ground contact and jumping before base.Movement. A dead crab or one
        /// without a rigidbody does nothing.
        /// </summary>
        protected override void Movement()
        {
            if (Dead || rigidbody == null)
            {
                return;
            }

            if (!Stunned)
            {
                if (RigidControll)
                {
                    if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation * Vector3.forward)) > 2f)
                    {
                        rigidbody.AddTorque(
                            Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * 60,
                            ForceMode.VelocityChange);
                    }

                    if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 2f)
                    {
                        rigidbody.AddTorque(
                            Vector3.Cross(transform.up, TargetRotation * Vector3.up) * 40,
                            ForceMode.VelocityChange);
                    }
                }
                else
                {
                    // Group steering is left to outside control while IsContolledExternaly is set.
                    if (Group != null && !IsContolledExternaly)
                    {
                        StayWithGroup();
                    }

                    // Levels roll by turning the target's z angle toward 0, at 0.85 degrees per
                    // call or 0.1 under outside control.
                    Vector3 euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(
                            euler.x, euler.y, 0)),
                        !IsContolledExternaly ? 0.85f : 0.1f);

                    Vector3 RelativeVelocity = transform.InverseTransformDirection(rigidbody.velocity);

                    // Removes 10% of sideways and vertical local velocity each call and adds that
                    // same amount as forward push. Local velocity (2, -1, 0) gives a change of
                    // (-0.2, 0.1, 0.3).
                    rigidbody.AddRelativeForce(
                        new Vector3(
                            -RelativeVelocity.x,
                            -RelativeVelocity.y,
                            Mathf.Abs(RelativeVelocity.y) + Mathf.Abs(RelativeVelocity.x)) * 0.1f, ForceMode.VelocityChange);
                }
            }

            RaycastHit hit;

            // Ground is any layerMask surface within half the crab's scale, measured along its own
            // down axis.
            Grounded = Physics.Raycast(Position, transform.up * -1, out hit, Scale * 0.5f,
                layerMask);

            if (Grounded)
            {
                if (IsSwimming)
                {
                    AddWalkForce();

                    // A sprint request while grounded becomes one jump up and along GoVector that
                    // costs 0.6 Energy. Clearing IsSprinting limits it to one jump per request.
                    if (IsSprinting && Energy > 0.6f)
                    {
                        Energy -= 0.6f;
                        IsSprinting = false;

                        rigidbody.AddRelativeForce((Vector3.up + GoVector) * 7.5f, ForceMode.VelocityChange);
                    }
                }
            }
            else if (Physics.Raycast(Position, transform.up * -1, out hit, Scale * 1.5f,
                         layerMask))
            {
                // A surface within 1.5 × Scale but out of touch pulls the crab toward it against
                // the surface normal, one unit of velocity per call.
                rigidbody.AddForce(-hit.normal, ForceMode.VelocityChange);
            }
            else
            {
                if (!IsContolledExternaly)
                {
                    // With no surface in reach, this negates the x component of the target
                    // quaternion and adds a downward pull of 3.
                    TargetRotation.x *= -1;
                }

                rigidbody.AddForce(Vector3.down * 3, ForceMode.Acceleration);
            }

            base.Movement();
        }

        /// <summary>
        /// Power 0.8 × CurrentSpeed both advances LegTime and pushes along GoVector; CurrentSpeed 1
        /// gives a 0.4 velocity change.
        /// </summary>
        protected virtual void AddWalkForce()
        {
            float power = 0.8f * CurrentSpeed;
            LegTime += power;
            rigidbody.AddRelativeForce(GoVector * power / 2, ForceMode.VelocityChange);
        }

        /// <summary>
        /// When Chance(10) passes and the crab is over 1 unit from the group center, it turns up to
        /// 60 degrees toward the center plus the group direction. It then starts walking and copies
        /// the leader's sprint flag.
        /// </summary>
        protected virtual void StayWithGroup()
        {
            if (Chance(10) && Vector3.Distance(Position, Center()) > 1)
            {
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(
                    Center() + Group.Direction - Position,
                    transform.up), 60);

                IsSwimming = true;
                IsSprinting = Group.Leader.IsSprinting;
            }
        }

        /// <summary>
        /// Idle wandering is rolled on each call: a 15% chance to start walking forward, 20% to
        /// adjust heading, and 5% to stop if walking.
        /// </summary>
        protected override void RandomMovement(float ACTION = 1)
        {
            if (Random.Range(0f, 100f) < 15f)
            {
                IsSwimming = true;
                GoVector = Vector3.forward;
            }

            if (Random.Range(0f, 100f) < 20f)
            {
                RaycastHit hit;
                if (!IsContolledExternaly)
                {
                    // The ray points down for 51 of the 100 integer outcomes (0 to 50) and up for
                    // the rest. A hit within 0.75 × Scale blends the heading 30% toward its
                    // reflection off that surface.
                    if (Physics.Raycast(Position,
                            Random.Range(0, 100) <= 50 ? -transform.up : transform.up, out hit,
                            Scale * 0.75f,
                            layerMask))
                    {
                        TargetRotation = Quaternion.Lerp(TargetRotation,
                            Quaternion.LookRotation(
                                Vector3.Reflect(TargetRotation * Vector3.forward, hit.normal)), 0.3f);
                    }
                }

                // Then jitters pitch and yaw by up to 25 degrees each, blended halfway.
                Vector3 euler = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(
                    euler.x + Random.Range(-25f, 25f),
                    euler.y + Random.Range(-25f, 25f),
                    euler.z)), 0.5f);
            }

            if (IsSwimming && Random.Range(0f, 100f) < 5f)
            {
                IsSwimming = false;
            }
        }

        /// <summary>
        /// On a 10% roll, casts a ray at a random mix between forward and down, reaching 1.5 ×
        /// Scale + 1 + Magnitude. On a hit it turns up to 2 degrees toward the surface normal
        /// twice, with world up and then world down as the up vector, and sprints.
        /// </summary>
        protected override void DodgeObtacle()
        {
            RaycastHit hit;
            if (Random.Range(0f, 100f) < 10f && Physics.Raycast(
                    new Ray(Position,
                        Vector3.LerpUnclamped(Forward, -transform.up, Random.Range(0f, 1f))),
                    out hit, 1.5f * Scale + 1 + Magnitude, layerMask))
            {
                Vector3 normal = hit.normal;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.up),
                    2);
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.down),
                    2);

                IsSprinting = true;
            }
        }

        protected override void ApplyGravity()
        {
            // Only crabs in the air or above the water level are pulled down, at 5.
            if (!Grounded || IsAboveWaterLevel)
            {
                rigidbody.AddForce(Vector3.down * 5, ForceMode.Acceleration);
            }
        }

        /// <summary>
        /// Group crabs drop any target more than 15 units from the group center.
        /// </summary>
        protected override void EatTarget()
        {
            if (Group != null)
            {
                float distance = Vector3.Distance(TargetToEat.Position, Center());
                if (distance > 15)
                {
                    TargetToEat = null;
                    return;
                }
            }

            // A predator over 1.5 times this crab's scale and within 1 unit makes the crab back
            // off while facing it and sprint, casting DamageAction when Chance(25) passes. A 15 +
            // 10 × Skill × Activity percent roll adds up to 90 degrees of random turn, and any
            // other target is chased forward by the base logic.
            if (TargetToEat is Predator && TargetToEat.Scale > Scale * 1.5 &&
                Vector3.Distance(TargetToEat.Position, Position) < 1)
            {
                GoVector = Vector3.back;
                IsSwimming = true;

                if (Chance(25))
                {
                    Cast(DamageAction, Chance(50));
                }

                IsSprinting = true;

                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(
                    TargetToEat.Position - Position,
                    transform.up), 3);
                if (Random.Range(0f, 100f) < 15f + 10 * Skill * Activity)
                {
                    Vector3 euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(
                        euler.x + Random.Range(-90f, 90f),
                        euler.y + Random.Range(-90f, 90f),
                        euler.z)), 0.5f);
                }
            }
            else
            {
                GoVector = Vector3.forward;
                base.EatTarget();
            }
        }

        /// <summary>
        /// A threat smaller than 1.5 × this crab's scale is faced and backed away from, with two
        /// separate Chance(25) casts and up to 10 degrees of jitter. Larger threats go to the base
        /// escape with a forward GoVector.
        /// </summary>
        protected override void Escape()
        {
            if (TargetToEscape.Scale < Scale * 1.5)
            {
                GoVector = Vector3.back;
                IsSwimming = true;

                if (Chance(25))
                {
                    Cast(DamageAction, true);
                }
                
                if (Chance(25))
                {
                    Cast(DamageAction, false);
                }

                IsSprinting = true;

                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(
                    TargetToEscape.Position - Position,
                    transform.up), 3);
                if (Random.Range(0f, 100f) < 15f + 10 * Skill * Activity)
                {
                    Vector3 euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(
                        euler.x + Random.Range(-10f, 10f),
                        euler.y + Random.Range(-10f, 10f),
                        euler.z)), 0.5f);
                }
            }
            else
            {
                GoVector = Vector3.forward;
                base.Escape();
            }
        }

        /// <summary>
        /// Dealing and taking damage both rally the group against the other party.
        /// </summary>
        public override void DealDamage(ActiveThing thing, float damage, DamageType type)
        {
            base.DealDamage(thing, damage, type);

            HelpFriendsPls(thing);
        }

        public override void TakeDamage(float damage, LivingEntity Attacker, DamageType type)
        {
            base.TakeDamage(damage, Attacker, type);

            HelpFriendsPls(Attacker);
        }

        /// <summary>
        /// Sends every group member within 3 units of the attacker after it, and boss attackers are
        /// ignored. Members that are null, under outside control, or already killing a non-Food
        /// target are skipped, so members eating Food switch to the attacker.
        /// </summary>
        protected virtual void HelpFriendsPls(ActiveThing Attacker)
        {
            if (Group != null)
            {
                if (Attacker is LivingEntity && (Attacker as LivingEntity).IsBoss) return;
                foreach (LivingEntity friend in Group.LivingEntityes)
                {
                    if (friend == null ||
                        (friend.state == State.Killing && !(friend.TargetToEat is Food)) || friend.IsContolledExternaly) continue;
                    if (Vector3.Distance(Attacker.Position, friend.Position) > 3) continue;
                    friend.state = State.Killing;
                    friend.TargetToEat = Attacker;
                }
            }
        }

        /// <summary>
        /// Adds the hand's transform, with its children by default, as a mixing transform of
        /// OpenMouth, so that clip animates only the registered hands' hierarchies.
        /// </summary>
        public void AddHand(CrabHand crabHand)
        {
            if (Animation != null)
            {
                Animation["OpenMouth"].AddMixingTransform(crabHand.transform);
            }
        }

#region Unity calls
        void UNetVersion()
        {
            // 0 bytes
        }

        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
#endregion
    }
}
