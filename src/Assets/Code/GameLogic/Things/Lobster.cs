/*
 * Drives a lobster-like creature with Unity physics and legacy animation. Movement sets heading,
 * thrust and the _grounded flag, and ApplyGravity later reads that flag. FixedUpdate turns the
 * rigidbody toward TargetRotation with torque. Update blends Idle, Swim, Walk and OpenMouth from
 * IsSwimming, IsSprinting and the action state. The AI overrides (RandomMovement, DodgeObtacle,
 * EatTarget, Escape, FindTargetToEat) change shared state such as TargetRotation, GoVector,
 * IsSwimming, IsSprinting and TargetToEat, or cast actions, and the physics and animation methods
 * turn that state into motion. Network serialization is handed straight to the base class.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class Lobster : LivingEntity
    {
        protected override void FixedUpdate()
        {
            // Base FixedUpdate runs first. The steering below is skipped without a rigidbody, and
            // in a networked session only the copy that has authority applies it, so a single copy
            // steers the body.
            base.FixedUpdate();

            //Movement
            if (rigidbody == null)
            {
                return;
            }
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!this.hasAuthority)
                {
                    return;
                }
            }
            // Steering pauses while stunned, dead or while Bitten holds anything. Each cross
            // product is a torque axis whose size is the sine of the angle between the current and
            // target axis, so it shrinks to zero as they line up; forward uses gain 60 and up uses
            // 40. The dot test skips the push when the two axes are within about 0.6 degrees of
            // perpendicular.
            if (!this.Stunned && !this.Dead && this.Bitten.Count == 0)
            {
                if (Mathf.Abs(Vector3.Dot(base.transform.forward, this.TargetRotation * Vector3.forward)) > 0.01f)
                {
                    this.rigidbody.AddTorque(Vector3.Cross(base.transform.forward, this.TargetRotation * Vector3.forward) * 60f, ForceMode.Acceleration);
                }
                if (Mathf.Abs(Vector3.Dot(base.transform.up, this.TargetRotation * Vector3.up)) > 0.01f)
                {
                    this.rigidbody.AddTorque(Vector3.Cross(base.transform.up, this.TargetRotation * Vector3.up) * 40f, ForceMode.Acceleration);
                }
            }
        }
        protected override void Update()
        {
            base.Update();

            //Animation
            this.updateTime += Time.deltaTime;
            // Blend weights are recomputed only once more than 0.03 s has built up, but the
            // smoothing step uses this frame's Time.deltaTime, not the built-up time. The
            // dead/stunned return leaves updateTime unreset and also skips the mouth block, so
            // animation is stopped on every frame in that state.
            if (this.updateTime > 0.03f)
            {
                if (this.Dead || this.Stunned)
                {
                    this.Animation.Stop();
                    return;
                }
                else if (base.MediumDetail)
                {
                    // Inside this branch IsSprinting is true, so the sprint term is always 0.2.
                    // Example: swimming with Magnitude 4 and MovemSpeed 2 gives a target of 0.5 +
                    // 4/2/2 + 0.2 = 1.7, and SwimSpeed closes 5·deltaTime of the gap per tick.
                    // When not swimming the target is 0, so SwimSpeed eases down and Idle takes
                    // the weight.
                    if (this.IsSprinting)
                    {
                        float target = (!this.IsSwimming) ? 0f : (0.5f + this.Magnitude / this.MovemSpeed / this.MovemSpeed + ((!this.IsSprinting) ? 0f : 0.2f));
                        this.SwimSpeed += (target - this.SwimSpeed) * Time.deltaTime * 5f;
                        this.Animation.Blend("Idle", 1f - this.SwimSpeed);
                        this.Animation.Blend("Swim", this.SwimSpeed);
                        this.Animation.Blend("Walk", 0f);
                        // Example: Scale 1 and SwimSpeed 1.6 give a clip speed of 1 + 1.6/8 + 0.8
                        // = 2.0; larger creatures cycle the clip more slowly.
                        this.Animation["Swim"].speed = 1f + this.SwimSpeed / (3f + Scale * 5f) + ((!this.IsSprinting) ? 0f : 0.8f);
                    }
                    else
                    {
                        // Not sprinting, so both sprint terms are 0 and the same smoothed
                        // SwimSpeed drives Walk instead of Swim, at a clip speed of 1 +
                        // SwimSpeed/(3 + 5·Scale).
                        float target = (!this.IsSwimming) ? 0f : (0.5f + this.Magnitude / this.MovemSpeed / this.MovemSpeed + ((!this.IsSprinting) ? 0f : 0.2f));
                        this.SwimSpeed += (target - this.SwimSpeed) * Time.deltaTime * 5f;
                        this.Animation.Blend("Idle", 1f - this.SwimSpeed);
                        this.Animation.Blend("Walk", this.SwimSpeed);
                        this.Animation.Blend("Swim", 0f);
                        this.Animation["Walk"].speed = 1f + this.SwimSpeed / (3f + Scale * 5f) + ((!this.IsSprinting) ? 0f : 0.8f);
                    }
                }
                this.updateTime = 0f;
            }
            if (base.MediumDetail)
            {
                // While the action object is active, OpenMouth is frozen at speed 0 and set to
                // MouthStrenght/3 seconds, so the mouth pose follows strength instead of playing;
                // MouthStrenght 1.5 shows the pose at 0.5 s. When the action is inactive, its
                // weight fades to 0 and its speed returns to 1.
                bool actionActive = this.Action != null && this.Action.gameObject.activeSelf;
                this.Animation.Blend("OpenMouth", (!actionActive) ? 0f : 1f);
                this.Animation["OpenMouth"].speed = (!actionActive) ? 1f : 0f;
                if (actionActive)
                {
                    this.Animation["OpenMouth"].time = this.MouthStrenght / 3f;
                }
            }
        }
        protected override void Movement()
        {
            // Base movement runs first, so the forces below add to or override what it applied.
            base.Movement();
            if (this.Dead)
            {
                return;
            }
            
            // Steering and velocity shaping run only for the locally owned creature when it is not
            // stunned; the ground probe and thrust after this block run for every creature that is
            // not dead.
            if (this.IsMyPlayer && !this.Stunned)
            {
                if (RigidControll)
                {
                    if (Mathf.Abs(Vector3.Dot(base.transform.forward, this.TargetRotation * Vector3.forward)) > 2f)
                    {
                        this.rigidbody.AddTorque(Vector3.Cross(base.transform.forward, this.TargetRotation * Vector3.forward) * 40f, ForceMode.VelocityChange);
                    }
                    if (Mathf.Abs(Vector3.Dot(base.transform.up, this.TargetRotation * Vector3.up)) > 2f)
                    {
                        this.rigidbody.AddTorque(Vector3.Cross(base.transform.up, this.TargetRotation * Vector3.up) * 10f, ForceMode.VelocityChange);
                    }
                }
                else
                {

                    //Group move
                    if (this.Group != null && !IsContolledExternaly)
                    {
                        this.StayWithGroup();
                    }
                    // Roll is eased back toward 0 by at most 0.85 degrees per call, or 0.1 degrees
                    // when controlled externally, while pitch and yaw are kept.
                    Vector3 eulerAngles = this.TargetRotation.eulerAngles;
                    this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, 0f)), (!IsContolledExternaly) ? 0.85f : 0.1f);
                    // Velocity is taken in local space: 10% of the sideways and vertical parts is
                    // removed and the same amount is added forward. Example: local velocity (2,
                    // -1, 0) gets a change of (-0.2, 0.1, 0.3).
                    Vector3 velocity = base.transform.InverseTransformDirection(this.rigidbody.velocity);
                    this.rigidbody.AddRelativeForce(new Vector3(-velocity.x, -velocity.y, Mathf.Abs(velocity.y) + Mathf.Abs(velocity.x)) * 0.1f, ForceMode.VelocityChange);
                }
            }
            
            RaycastHit raycastHit;
            // The probe runs along the body's own down axis for 0.3·Scale, and ApplyGravity reads
            // the stored result. While sprinting, the grounded, surface-snap and falling branches
            // are all skipped, even when not swimming.
            this._grounded = Physics.Raycast(base.Position, base.transform.up * -1f, out raycastHit, this.Scale * 0.3f, layerMask);
            if (this.IsSprinting)
            {
                if (this.IsSwimming)
                {
                    // Sprint thrust costs energy. At CurrentSpeed 10, thrust is 7.5, so the push is
                    // 3.75 velocity change and Energy drops by about 0.107 per call.
                    float thrust = 0.75f * this.CurrentSpeed;
                    this.Energy -= thrust / 70f;
                    this.rigidbody.AddRelativeForce(this.GoVector * thrust / 2f, ForceMode.VelocityChange);
                }
            }
            else if (this._grounded)
            {
                if (this.IsSwimming)
                {
                    // This branch runs only when not sprinting, so the sprint factor is 1:
                    // CurrentSpeed 10 gives thrust 5 and a push of 2.5 along GoVector, with no
                    // Energy cost.
                    float thrust = 0.5f * this.CurrentSpeed * ((!this.IsSprinting) ? 1f : (1.5f * (0.33f + this.Energy)));
                    this.rigidbody.AddRelativeForce(this.GoVector * thrust / 2f, ForceMode.VelocityChange);
                }
            }
            else if (Physics.Raycast(base.Position, base.transform.up * -1f, out raycastHit, this.Scale * 1.5f, layerMask))
            {
                // A surface lies within 1.5·Scale below but is not touched, so the body is pushed
                // along the reversed surface normal, pressing it back onto slopes and walls.
                this.rigidbody.AddForce(-raycastHit.normal, ForceMode.VelocityChange);
            }
            else
            {
                // Nothing lies within 1.5·Scale below. The x component of the TargetRotation
                // quaternion is negated (a component flip, not an angle), and a downward
                // acceleration of 3 is added on top of ApplyGravity's pull.
                if (!IsContolledExternaly)
                {
                    this.TargetRotation.x = this.TargetRotation.x * -1f;
                }
                this.rigidbody.AddForce(Vector3.down * 3f, ForceMode.Acceleration);
            }
        }
        //Group move
        protected virtual void StayWithGroup()
        {
            // The method acts only when farther than Group.Density from Group.Center. It then
            // turns at most 3 degrees per call toward Center + Direction, starts swimming and
            // copies the leader's sprint flag; inside that radius nothing changes.
            if (Vector3.Distance(Position, Group.Center) > Group.Density)
            {
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Group.Center + Group.Direction - Position, base.transform.up), 3f);
                IsSwimming = true;
                IsSprinting = Group.Leader.IsSprinting;
            }
        }
        protected override void RandomMovement(float ACTION = 1)
        {
            // The rolls are independent: a 15·Activity percent chance starts swimming forward, a
            // 20·Activity percent chance turns, and a final 10% chance can stop swimming in the
            // same call that started it.
            if (Chance(15f * Activity))
            {
                IsSwimming = true;
                GoVector = Vector3.forward;
            }
            if (Chance(20f * Activity))
            {
                RaycastHit hit;
                // With ground within 0.75·Scale straight down, the heading is nudged 10% toward
                // its reflection off the ground normal. It is then blended halfway toward a random
                // pitch and yaw offset of ±25 degrees, so the actual change is about ±12.5
                // degrees.
                if (!IsContolledExternaly && Physics.Raycast(Position, Vector3.down, out hit, Scale * 0.75f, layerMask))
                {
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Vector3.Reflect(TargetRotation * Vector3.forward, hit.normal)), 0.1f);
                }
                Vector3 euler = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler.x + Random.Range(-25f, 25f), euler.y + Random.Range(-25f, 25f), euler.z)), 0.5f);
            }
            if (IsSwimming && Chance(10f))
            {
                IsSwimming = false;
            }
        }
        protected override void DodgeObtacle()
        {
            RaycastHit hit;
            // In 10% of calls a ray is cast in a random direction between forward and body-down,
            // reaching 1.5·Scale + 1 + Magnitude (Scale 2 and Magnitude 3 give 7). On a hit, the
            // heading turns up to 2 degrees toward the surface normal twice, once with world up
            // and once with world down as the up hint.
            if (Chance(10f) && Physics.Raycast(new Ray(Position, Vector3.LerpUnclamped(Forward, -transform.up, Random.Range(0f, 1f))), out hit, 1.5f * Scale + 1f + Magnitude, layerMask))
            {
                Vector3 normal = hit.normal;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.up), 2f);
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.down), 2f);
            }
        }
        protected override void ApplyGravity()
        {
            //Gravity
            if ((!this._grounded && (!this.IsSprinting || this.Energy < 0.05f)) || IsAboveWaterLevel)
            {
                this.rigidbody.AddForce(Vector3.down * 3f, ForceMode.Acceleration);
            }
        }
        protected override void EatTarget()
        {
            if (Group != null) // Needed to stop groups from eating too much
            {
                // TargetToEat.Position is read before any null check, so a grouped lobster needs a
                // non-null target when it reaches this line.
                float distanceFromGroup = Vector3.Distance(TargetToEat.Position, Group.Center);
                if (distanceFromGroup > 15f) // if we are trying to eat something too far from the group, let it go.
                {
                    TargetToEat = null;
                    return;
                }
            }
            // A Predator more than 1.5 times this scale and closer than 1 unit triggers a retreat.
            // The lobster thrusts backward at a sprint while turning to face it, with a 25% chance
            // to cast DamageAction using a coin-flip second argument.
            if (TargetToEat is Predator && TargetToEat.Scale > Scale * 1.5f && Vector3.Distance(TargetToEat.Position, Position) < 1f)
            {
                GoVector = Vector3.back;
                IsSwimming = true;
                if (Chance(25f))
                {
                    Cast(DamageAction, Chance(50f));
                }
                IsSprinting = true;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEat.Position - Position, base.transform.up), 3f);
                // The jitter chance is 15 + 10·Skill·Activity percent (Skill 1 and Activity 1 give
                // 25%). It blends halfway toward a random pitch and yaw offset of up to ±90
                // degrees.
                if (Random.Range(0f, 100f) < 15f + 10f * Skill * Activity)
                {
                    Vector3 euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler.x + Random.Range(-90f, 90f), euler.y + Random.Range(-90f, 90f), euler.z)), 0.5f);
                }
            }
            else
            {
                GoVector = Vector3.forward;
                if (TargetToEat != null)
                {
                    // Random.Range(0, 100) returns 0–99, so only 98 and 99 pass: on Easy there is
                    // a 2% chance per call to drop the target.
                    if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Easy && Random.Range(0, 100) > 97)
                    {
                        TargetToEat = null;
                        return;
                    }
                    Vector3 direction = TargetToEat.Position - Position;
                    float distance = direction.magnitude;
                    RaycastHit hit;
                    // In 10% of calls a line-of-sight ray to the target is cast, and any
                    // layer-mask hit in between drops the target.
                    if (Chance(10) && Physics.Raycast(new Ray(Position, direction.normalized), out hit, distance, layerMask))
                    {
                        TargetToEat = null;
                        return;
                    }
                    // A 33·Skill percent chance snaps the heading straight at the target.
                    if (Chance(33f * Skill))
                    {
                        TargetRotation = Quaternion.LookRotation(direction, Vector3.up);
                    }
                    float mouthOpenAngle = 35f;
                    float targetAngle = Vector3.Angle(Forward, (TargetToEat.Position - Position));
                    // The target is outside a 35-degree cone ahead. Swimming toggles in 5% of
                    // calls, and the actions are cast: ConsumeAction when the target is below
                    // Scale·EAT_SCALE·EatModifier, DamageAction otherwise.
                    if (targetAngle > mouthOpenAngle)
                    {
                        if (Chance(5f))
                        {
                            IsSwimming = !IsSwimming;
                        }
                        if (TargetToEat.Scale < Scale * LivingEntity.EAT_SCALE * EatModifier)
                        {
                            Cast(DamageAction, false);
                            Cast(ConsumeAction, true);
                        }
                        else
                        {
                            Cast(DamageAction, true);
                            Cast(ConsumeAction, false);
                        }
                    }
                    else
                    {
                        //Speed
                        if (((distance > 2f * Scale && Energy > 90f) || (direction.normalized.y > 0.5f)))
                        {
                            // Sprint when farther than 2·Scale with Energy above 90, or when the
                            // target is more than 30 degrees above (normalized y over 0.5).
                            // Otherwise, below 20 Energy, keep swimming without sprinting.
                            IsSwimming = true;
                            IsSprinting = true;
                        }
                        else if ((Energy < 20f))
                        {
                            IsSwimming = true;
                            IsSprinting = false;
                        }

                        //Spam attack
                        if (distance <= 5f * Scale)
                        {
                            // Within 5·Scale, when no action object is active, a 10% roll casts
                            // the same size-based choice as outside the cone. If that roll did not
                            // fire and the target is among _eater.thingsIn, both actions are cast
                            // with false.
                            IsSwimming = true;
                            bool attacked = false;
                            if (Action == null || !Action.gameObject.activeSelf)
                            {
                                if (UnityEngine.Random.Range(0, 100) < 10)
                                {
                                    if (TargetToEat.Scale < Scale * LivingEntity.EAT_SCALE * EatModifier)
                                    {
                                        Cast(DamageAction, false);
                                        Cast(ConsumeAction, true);
                                    }
                                    else
                                    {
                                        Cast(DamageAction, true);
                                        Cast(ConsumeAction, false);
                                    }
                                    attacked = true;
                                }
                            }
                            if (!attacked && _eater.thingsIn.Contains(TargetToEat))
                            {
                                Cast(DamageAction, false);
                                Cast(ConsumeAction, false);
                            }
                        }
                        // Each call also has a 3% chance to cast both actions with false and give
                        // up the target.
                        if (Chance(3))
                        {
                            Cast(DamageAction, false);
                            Cast(ConsumeAction, false);
                            TargetToEat = null;
                        }
                    }
                }
                else
                {
                    // With no target, DamageAction is cast with false and the lobster wanders.
                    Cast(DamageAction, false);
                    RandomMovement();
                }
            }
        }
        protected override void Escape()
        {
            // A threat smaller than 1.5·Scale is faced while backing away at a sprint, with the
            // same 25% attack roll and jitter chance as the predator case in EatTarget. Bigger
            // threats go to base Escape with forward thrust.
            if (TargetToEscape.Scale < Scale * 1.5)
            {
                GoVector = Vector3.back;
                IsSwimming = true;
                if (Chance(25f))
                {
                    Cast(DamageAction, Chance(50f));
                }
                IsSprinting = true;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEscape.Position - Position, base.transform.up), 3f);
                if (Chance(15f + 10f * Skill * Activity))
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
        protected override void FindTargetToEat()
        {
            // Only when the base search leaves no target, the first LivingEntity in View smaller
            // than 1.5·Scale is taken; any Lobster, subclasses included, is skipped, and list
            // order decides between candidates.
            base.FindTargetToEat();
            if (TargetToEat == null && View != null)
            {
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    ActiveThing activeThing = View.thingsIn[i];
                    if (activeThing is LivingEntity && activeThing.Scale < Scale * 1.5f && !(activeThing is Lobster))
                    {
                        TargetToEat = activeThing;
                        break;
                    }
                }
            }
        }

        private void UNetVersion()
        {
        }
        /// <summary>
        /// Serialization writes and reads nothing beyond the base class.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
        /// <summary>
        /// Written by Movement and read by ApplyGravity on a later call.
        /// </summary>
        private bool _grounded;

        /// <summary>
        /// Seconds built up since the last animation-weight update.
        /// </summary>
        private float updateTime;

        /// <summary>
        /// Smoothed blend weight shared by the Idle, Swim and Walk clips.
        /// </summary>
        private float SwimSpeed;
    }
}
