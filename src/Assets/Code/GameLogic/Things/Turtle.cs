/*
 * Builds turtle behaviour on top of LivingEntity: physics steering, walk and swim animation
 * blending, a neck that turns toward the heading, and feeding, fleeing and hidden-state reactions.
 * TargetRotation is the shared heading: RandomMovement, EatTarget and Escape nudge it, FixedUpdate
 * and Movement turn the rigidbody toward it with torque, and LateUpdate aims the neck bones at a
 * smoothed copy of it. Movement casts a short ray downward to set the grounded flag, which Update,
 * Movement and ApplyGravity then read. While isHidden is set, steering, neck aiming, animation
 * blending and Movement forces stop, and incoming damage is cut and sends the attacker into
 * escape. Start must capture the neck rest rotations before LateUpdate uses them.
 */
using UnityEngine;
using Assets.Code;
using Assets.Code.Things;
using Assets.Code.Libaries;
using UnityEngine.Networking;
using System.Linq;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.GameLogic.Things.SpecialFishes;
namespace Assets.Code.GameLogic.Things
{
    public class Turtle : LivingEntity
    {

        /// <summary>
        /// When true, FixedUpdate torque, LateUpdate neck aiming, animation blending and Movement
        /// forces are skipped. TakeDamage cuts damage to 30% and makes the attacker escape, and
        /// FindTargetToEat calls Active.Activate when the base search finds nothing.
        /// </summary>
        public bool isHidden = false;
        public Transform NeckLow;
        public Transform NeckHigh;

        /// <summary>
        /// Rest rotations of the neck bones, taken in Start. LateUpdate multiplies the look
        /// rotation by them so each bone keeps its modelled offset while facing the heading.
        /// </summary>
        private Quaternion NeckLowInitialRotation;
        private Quaternion NeckHighInitialRotation;

        /// <summary>
        /// Heading that trails TargetRotation in LateUpdate, moving 5 × deltaTime of the way each
        /// frame, so the neck turns gradually instead of snapping.
        /// </summary>
        private Quaternion SmoothedRotaion;
        /// <summary>
        /// Written each Movement call by a ray half the turtle's scale long, cast along the
        /// turtle's own down axis; read by Update, Movement and ApplyGravity.
        /// </summary>
        private bool _grounded = false;
        /// <summary>
        /// Seconds since the last animation refresh. Update refreshes the blends only once this
        /// exceeds 0.03 s and then resets it to zero.
        /// </summary>
        private float updateTime = 0;
        /// <summary>
        /// Blend weight between Idle and the Walk or Swim clip. Update eases it toward a target
        /// value, and it also feeds the clip playback speed.
        /// </summary>
        private float SwimSpeed;
        protected override void Start()
        {
            base.Start();
            // The mixing transform limits OpenMouth to NeckLow and its children, so the mouth clip
            // can layer over walking or swimming without moving the body.
            if (HasOpenMouthAnimation)
                Animation["OpenMouth"].AddMixingTransform(NeckLow);
            NeckHighInitialRotation = NeckHigh.transform.rotation;
            NeckLowInitialRotation = NeckLow.transform.rotation;
        }
        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // In a networked session, only the instance with authority applies steering torque;
            // offline, when neither client nor server, every instance steers.
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!hasAuthority)
                {
                    return;
                }
            }
            if (!Stunned && !Dead && !isHidden)
            {

                // Turning acceleration is 70 for the player's own turtle and 40 for others. The
                // roll correction below uses half of this value.
                float rta = IsMyPlayer ? 70 : 40;
                // Torque is applied only while swimming, or when the heading is more than 90
                // degrees from the facing, so a walking turtle is turned only for sharp reversals.
                if ((IsSwimming || Vector3.Angle(transform.forward, TargetRotation * Vector3.forward) > 90))
                {
                    // The cross product's length is the sine of the angle between the two
                    // forwards, so the push fades as they line up; for example, 30 degrees off
                    // gives 0.5 × 70 = 35 for the player. The dot check skips it when they are
                    // almost perpendicular.
                    if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation * Vector3.forward)) > 0.01f)
                        rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * rta, ForceMode.Acceleration);
                    // Same correction for the up vectors at half strength, levelling the body's
                    // roll toward the heading's up.
                    if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.01f)
                        rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation * Vector3.up) * rta / 2f, ForceMode.Acceleration);
                }
            }
        }
        protected override void LateUpdate()
        {
            if (isHidden)
            {
                return;
            }
            this.SmoothedRotaion = Quaternion.Lerp(this.SmoothedRotaion, this.TargetRotation, Time.deltaTime * 5);
            // Both bones aim along the smoothed heading, using the body's up as their up. The
            // lower neck closes 35% of the gap each frame and the upper neck 60%, so the head
            // leads and the base lags.
            NeckLow.rotation = Quaternion.LerpUnclamped(NeckLow.transform.rotation, Quaternion.LookRotation(this.SmoothedRotaion * Vector3.forward, transform.up) * this.NeckLowInitialRotation, 0.35f);
            NeckHigh.rotation = Quaternion.LerpUnclamped(NeckHigh.transform.rotation, Quaternion.LookRotation(this.SmoothedRotaion * Vector3.forward, transform.up) * this.NeckHighInitialRotation, 0.6f);
        }
        protected override void Update()
        {
            base.Update();
            updateTime += Time.deltaTime;
            // Throttles blending to roughly 33 refreshes a second. The easing multiplies by the
            // elapsed updateTime, so each step stays in proportion to the real time that passed.
            if (updateTime > 0.03f)
            {
                // On a refresh tick, a dead turtle stops every clip and returns before the mouth
                // blending. Between ticks, the mouth section below still runs.
                if (Dead)
                {
                    Animation.Stop();
                    return;
                }
                if (MediumDetail && !isHidden)
                {

                    if (IsSprinting)
                    {
                        // When not swimming the blend target is 0, which settles on Idle.
                        // SwimSpeed eases toward the target at five times the time since the last
                        // refresh.
                        float value = (IsSwimming ? 0.5f + Magnitude / MovemSpeed / MovemSpeed + (IsSprinting ? 0.2f : 0) : 0);
                        SwimSpeed += (value - SwimSpeed) * updateTime * 5;
                        Animation.Blend("Idle", 1 - SwimSpeed);
                        Animation.Blend("Swim", SwimSpeed);
                        Animation.Blend("Walk", 0);
                        Animation["Swim"].speed = 0.4f + SwimSpeed / (3f + Scale * 5f) + (IsSprinting ? 0.8f : 0);
                    }
                    else
                    {
                        // Walking: the target is 0 unless IsSwimming and the grounded flag both
                        // hold. With Magnitude 2 and MovemSpeed 2, not sprinting, it is 0.5 +
                        // 2/2/2 = 1.0.
                        float value = IsSwimming && _grounded ? 0.5f + Magnitude / MovemSpeed / MovemSpeed + (IsSprinting ? 0.2f : 0) : 0;
                        // With updateTime 0.04, SwimSpeed moves 20% of the way to the target, for
                        // example from 0 to 0.2 when the target is 1.
                        SwimSpeed += (value - SwimSpeed) * updateTime * 5;
                        Animation.Blend("Idle", 1 - SwimSpeed);
                        Animation.Blend("Walk", SwimSpeed);
                        Animation.Blend("Swim", 0);
                        // Playback speed rises with the blend weight, falls with Scale and gains
                        // 0.8 while sprinting; for example, SwimSpeed 0.5 and Scale 1 give 0.4 +
                        // 0.5/8 = 0.4625.
                        Animation["Walk"].speed = 0.4f + SwimSpeed / (3f + Scale * 5f) + (IsSprinting ? 0.8f : 0);
                    }
                }
                updateTime = 0;
            }

            if (MediumDetail && !isHidden && HasOpenMouthAnimation)
            {
                // While EatDelay is positive, the mouth clip plays normally at full weight.
                if (EatDelay > 0)
                {
                    Animation.Blend("OpenMouth", 1);
                    Animation["OpenMouth"].speed = 1;
                }
                else
                {
                    // Otherwise the clip is frozen at speed 0 and scrubbed to MouthStrenght × 0.8
                    // seconds, so the mouth pose follows the strength value; its weight fades over
                    // 0.5 s.
                    bool shouldOpenMouth = MouthStrenght > 0.01f;
                    Animation.Blend("OpenMouth", shouldOpenMouth ? 1 : 0, 0.5f);
                    Animation["OpenMouth"].speed = 0;
                    Animation["OpenMouth"].time = MouthStrenght * 0.8f;
                }
            }

        }

        protected override void Movement()
        {
            base.Movement();
            // base.Movement has already run; dead or hidden turtles add none of the forces below.
            if (Dead || isHidden) return;
            if (IsMyPlayer && !Stunned)
            {
                if (RigidControll)
                {
                    if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation * Vector3.forward)) > 2)
                        rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * 70f, ForceMode.VelocityChange);
                    if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 2)
                        rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation * Vector3.up) * 30f, ForceMode.VelocityChange);
                }
                else
                {
                    // Without RigidControll, 10% of the sideways and vertical local velocity is
                    // removed each call and the same amount is added as forward speed. For
                    // example, local velocity (2, 0, 5) receives a change of (-0.2, 0, 0.2).
                    Vector3 localVelocity = transform.InverseTransformDirection(rigidbody.velocity);
                    rigidbody.AddRelativeForce(new Vector3(-localVelocity.x, -localVelocity.y, (Mathf.Abs(localVelocity.y) + Mathf.Abs(localVelocity.x))) * 0.1f, ForceMode.VelocityChange);
                }
            }

            RaycastHit hit;
            _grounded = Physics.Raycast(Position, -transform.up, out hit, Scale * 0.5f, layerMask);

            Vector3 temp = TargetRotation.eulerAngles;

            // Only the roll of the heading is wound back toward zero, by 0.85 degrees per call, or
            // 0.1 when controlled externally; pitch and yaw are kept.
            TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(temp.x, temp.y, 0)), IsContolledExternaly ? 0.1f: 0.85f);
            if (IsSprinting)
            {
                if (IsSwimming)
                {
                    // Sprint-swimming costs Energy in proportion to the push. For example,
                    // CurrentSpeed 4 gives f = 5, Energy drops by 0.05 and the velocity changes by
                    // 2.5 along GoVector in local space. Sprinting without swimming adds no push
                    // here.
                    float f = 1.25f * CurrentSpeed;
                    Energy -= f / 100f;
                    rigidbody.AddRelativeForce(GoVector * f / 2, ForceMode.VelocityChange);
                }
            }
            else
            {
                // Without sprinting, the turtle pushes itself only while it is grounded and
                // IsSwimming is set.
                if (_grounded)
                {
                    if (IsSwimming)
                    {
                        float f = 0.5f * CurrentSpeed * (IsSprinting ? 1.5f * (0.33f + Energy) : 1);
                        rigidbody.AddRelativeForce(GoVector * f / 2, ForceMode.VelocityChange);
                    }
                }
                else
                {
                    // When airborne but a surface is within 1.5 × Scale below, the turtle is
                    // pushed against it along the reversed normal at 1 unit/s, keeping it on
                    // slopes and walls.
                    if (Physics.Raycast(Position, -transform.up, out hit, Scale * 1.5f, layerMask))
                    {
                        rigidbody.AddForce(-hit.normal, ForceMode.VelocityChange);
                    }
                    else
                    {
                        if (!IsContolledExternaly)
                        {
                            TargetRotation.x *= -1;
                        }
                        // With no surface close below, an extra 3 m/s² downward acceleration is
                        // added.
                        rigidbody.AddForce(Vector3.down * 3, ForceMode.Acceleration);
                    }
                }
            }
        }

        protected override void RandomMovement(float ACTION = 1)
        {

            if (Chance(5))
            {
                // Range(0, 100) yields integers 0 to 99, so 29 of the 100 values (71 to 99) choose
                // swimming.
                IsSwimming = Random.Range(0, 100) > 70;
                GoVector = Vector3.forward;
            }
            if (Chance(20))
            {
                RaycastHit hit;
                // When ground lies within 0.75 × Scale straight down, the heading turns 10% toward
                // its reflection off the ground normal, steering away from the floor.
                if (!IsContolledExternaly && Physics.Raycast(Position, Vector3.down, out hit, Scale * 0.75f, layerMask))
                {
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Vector3.Reflect(TargetRotation * Vector3.forward, hit.normal)), 0.1f);
                }

                Vector3 temp = TargetRotation.eulerAngles;
                // Wander step: the heading is jittered by up to ±10° of pitch and ±30° of yaw,
                // blended 30% toward the direction from Home to the turtle (away from Home; at
                // Home itself, world forward), and then applied at 50%.
                TargetRotation = Quaternion.Lerp(TargetRotation,Quaternion.Lerp(Quaternion.Euler(new Vector3(temp.x + Random.Range(-10f, 10f), temp.y + Random.Range(-30f, 30f), temp.z)), Quaternion.LookRotation(Position -Home + Vector3.forward), 0.3f),0.5f);
                temp = TargetRotation.eulerAngles;
                // A second jitter of up to ±25° on both axes is applied at 50%.
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(temp.x + Random.Range(-25f, 25f), temp.y + Random.Range(-25f, 25f), temp.z)), 0.5f);
            }
            if (IsSwimming && Chance(10))
            {
                IsSwimming = false;
            }
        }
        /// <summary>
        /// Overridden with an empty body, so the base obstacle dodging does not run for turtles.
        /// </summary>
        protected override void DodgeObtacle()
        {
        }
        protected override void ApplyGravity()
        {
            // Adds 10 m/s² of downward acceleration while airborne, unless sprinting with at least
            // 0.05 Energy. Above the water level it is always added.
            if ((!_grounded && (!IsSprinting || Energy < 0.05f)) || IsAboveWaterLevel)
            {
                rigidbody.AddForce(Vector3.down * 10, ForceMode.Acceleration);
            }
        }
        


        protected override void EatTarget()
        {
            // A larger predator within 1 unit makes the turtle back off and sprint while facing
            // it, turning at most 3 degrees per call, and fire DamageAction at random.
            if (TargetToEat is Predator && TargetToEat.Scale > Scale && Vector3.Distance(TargetToEat.Position, Position) < 1)
            {
                GoVector = Vector3.back;
                IsSwimming = true;
                if (Chance(25))
                    Cast(DamageAction, Chance(50));
                IsSprinting = true;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEat.Position - Position, transform.up), 3);
                // The chance of a wild heading jolt grows with Skill × Activity; for example,
                // Skill 1 and Activity 1 give Chance(25).
                if (Chance(15 + 10 * Skill * Activity))
                {
                    Vector3 temp = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(temp.x + Random.Range(-90f, 90f), temp.y + Random.Range(-90f, 90f), temp.z)), 0.5f);
                }
            }
            else
            {
                GoVector = Vector3.forward;
                if (TargetToEat != null)
                {
                    // In Sandbox mode, each call has Chance(3) of giving up the current target.
                    if (Gameplay.Instance.GameMode == Gameplay.Mode.Sandbox && Chance(3))
                    {
                        TargetToEat = null;
                        return;
                    }
                    Food f = TargetToEat as Food;
                    Vector3 direction = TargetToEat.Position - NeckLow.position;

                    Ray ray = new Ray(Position, direction.normalized);
                    float distance = direction.magnitude;
                    RaycastHit rh;
                    // The line-of-sight ray is cast only on Chance(10). Anything on layerMask
                    // between the turtle and the target makes it drop the target.
                    if (Chance(10) && Physics.Raycast(ray, out rh, distance, layerMask))
                    {
                        TargetToEat = null;
                        return;
                    }
                    // Chance(33 × Skill) of snapping the heading straight at the target.
                    if (Chance(33 * Skill))
                    {
                        TargetRotation = Quaternion.LookRotation(direction, Vector3.up);
                    }
                    float MouthOpenAngel = 35;
                    float angle = Vector3.Angle(Forward, TargetToEat.Position - Position);

                    // When the target lies more than 35 degrees off the facing, the turtle may
                    // toggle swimming and picks its action at once.
                    if (angle > MouthOpenAngel)
                    {
                        if (Chance(5))
                        {
                            IsSwimming = !IsSwimming;
                        }
                        if (Chance(5))
                        {
                            IsSwimming = false;
                        }
                        // Targets smaller than Scale × EAT_SCALE × EatModifier, or Food flagged as
                        // suckable for the current game mode, get ConsumeAction; anything else
                        // gets DamageAction.
                        if (TargetToEat.Scale < Scale * EAT_SCALE * EatModifier || (f != null && (Gameplay.Instance.GameMode == Gameplay.Mode.Survival ? f.CanBeSuckedInSurvival : f.CanBeSuckedIn)))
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
                        // Chases at a sprint when the target is over 2 × Scale away with Energy
                        // above 90, or lies steeply above, since a normalized y over 0.5 means
                        // more than 30 degrees up.
                        if ((distance > 2 * Scale && Energy > 90) || direction.normalized.y > 0.5f)
                        {
                            IsSwimming = true;
                            IsSprinting = true;
                        }
                        else if (Energy < 20)
                        {
                            IsSprinting = false;
                        }
                        if (distance <= 5 * Scale)
                        {
                            // Within 5 × Scale: with no active Action object, Chance(10) picks
                            // consume or damage by the same size rule. Otherwise, once the target
                            // is inside _eater's volume, both actions are cast with false.
                            if ((Action == null || !Action.gameObject.activeSelf) && Chance(10))
                            {
                                if (TargetToEat.Scale < Scale * EAT_SCALE * EatModifier || (f != null && (Gameplay.Instance.GameMode == Gameplay.Mode.Survival ? f.CanBeSuckedInSurvival : f.CanBeSuckedIn)))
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
                                if (_eater.thingsIn.Contains(this.TargetToEat))
                                {
                                    Cast(DamageAction, false);
                                    Cast(ConsumeAction, false);
                                }
                            }
                        }
                        // Each call also has Chance(3) of giving up the chase entirely.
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
                    // With no target, the turtle wanders.
                    Cast(DamageAction, false);
                    RandomMovement();
                }
            }
        }
        protected override void Escape()
        {
            // A threat smaller than 1.5 × the turtle's scale is faced and fought while backing
            // off, as with a close larger predator in EatTarget. Bigger threats go to the base
            // escape with a forward GoVector.
            if (TargetToEscape.Scale < Scale * 1.5)
            {
                GoVector = Vector3.back;
                IsSwimming = true;
                if (Chance(25))
                    Cast(DamageAction, Chance(50));
                IsSprinting = true;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEscape.Position - Position, transform.up), 3);
                if (Chance(15 + 10 * Skill * Activity))
                {
                    Vector3 temp = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(temp.x + Random.Range(-90f, 90f), temp.y + Random.Range(-90f, 90f), temp.z)), 0.5f);
                }

                // Below half health, the turtle also calls Active.Activate.
                if (Health < MaxHealth * 0.5f)
                    Active.Activate(this);
            }
            else
            {
                GoVector = Vector3.forward;
                base.Escape();
            }
        }
        public override void TakeDamage(float damage, LivingEntity Attacker, DamageType type)
        {
            // While hidden, a hit from another entity sends that attacker into Escaping from this
            // turtle, and the damage is scaled to 30%; for example, 10 becomes 3.
            if (isHidden&& Attacker != this)
            {
                Attacker.state = State.Escaping;
                Attacker.TargetToEscape = this;
                damage *= 0.3f;
            }
            base.TakeDamage(damage, Attacker, type);
            if (Attacker != this)
            {
                // Self-inflicted damage skips the retaliation and the pain reaction.
                StartHunting(Attacker);
                Anger = Mathf.Clamp(Anger - 1, -1, 1);
                Pain += 2;
                EyeSlide -= 0.3f;
                TimeTookDamage = Time.time;
            }
            // Runs after base.TakeDamage, so the half-health check uses the health left after this
            // hit.
            if (!IsContolledExternaly && Health < MaxHealth * 0.5f)
                Active.Activate(this);
        }
        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            if (other is LivingEntity)
            {
                // Other living entities are hunted on contact; turtles ignore each other.
                if (!(other is Turtle))
                    StartHunting(other);
            }
        }
        protected override void FindTargetToEat()
        {
            base.FindTargetToEat();
            if (TargetToEat == null)
            {
                if(isHidden)
                    Active.Activate(this);
                // When the base search finds no food, the first non-turtle in View.thingsIn, in
                // list order, is hunted.
                if (View != null)
                {
                    for (int i = 0; i < View.thingsIn.Count; i++)
                    {
                        ActiveThing t = View.thingsIn[i];
                        if (!(t is Turtle))
                        {
                            StartHunting(t);
                            return;
                        }
                    }
                }
            }
        }
        #region UNET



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
        #endregion
    }
}
