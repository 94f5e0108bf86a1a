/*
 * Drives a mantis-shrimp-like creature with Unity physics and a layered legacy-animation rig.
 * Start limits Punch, Flipping and Walk2 to their bones and layers so Update can blend them over
 * Idle, Swim and Walk, and at high detail Update also swaps among four idle clips. Movement shapes
 * velocity and thrust, calls base Movement last and leaves _grounded for ApplyGravity, while
 * FixedUpdate turns the body toward TargetRotation with torque. EatTarget and Escape handle only
 * the large-predator and small-threat cases themselves and pass every other case to the base
 * class.
 */
using Assets.Code.GameLogic.Things.SpecialFishes;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class MantisShrimp : LivingEntity
    {
        //Animation
        public Transform Head;//Punch
        public Transform LeftHand;//Punch
        public Transform RightHand;//Punch

        public Transform Flipper0;//Flipping
        public Transform Flipper1;//Flipping
        public Transform Flipper2;//Flipping
        public Transform Flipper3;//Flipping
        public Transform Flipper4;//Flipping
        public Transform Flipper5;//Flipping

        public Transform leg0;//Flipping
        public Transform leg1;//Flipping
        public Transform leg2;//Flipping
        public Transform leg3;//Flipping
        public Transform leg4;//Flipping
        public Transform leg5;//Flipping

        protected override void Start()
        {
            // Each mixing transform limits a clip to that bone and, by Unity's default, its
            // children, so Punch moves only the head and hands and Flipping only the flippers.
            // Layers set priority: Flipping (3) over Punch (2) over Walk2 and Idle0–Idle3 (1).
            base.Start();

            //Punch
            Animation["Punch"].AddMixingTransform(Head);
            Animation["Punch"].AddMixingTransform(LeftHand);
            Animation["Punch"].AddMixingTransform(RightHand);
            Animation["Punch"].layer = 2;

            //Flipping rotation
            Animation["Flipping"].AddMixingTransform(Flipper0);
            Animation["Flipping"].AddMixingTransform(Flipper1);
            Animation["Flipping"].AddMixingTransform(Flipper2);
            Animation["Flipping"].AddMixingTransform(Flipper3);
            Animation["Flipping"].AddMixingTransform(Flipper4);
            Animation["Flipping"].AddMixingTransform(Flipper5);
            Animation["Flipping"].layer = 3;

            //Walk
            Animation["Walk2"].AddMixingTransform(leg0);
            Animation["Walk2"].AddMixingTransform(leg1);
            Animation["Walk2"].AddMixingTransform(leg2);
            Animation["Walk2"].AddMixingTransform(leg3);
            Animation["Walk2"].AddMixingTransform(leg4);
            Animation["Walk2"].AddMixingTransform(leg5);
            Animation["Walk2"].layer = 1;

            Animation["Idle0"].layer = 1;
            Animation["Idle1"].layer = 1;
            Animation["Idle2"].layer = 1;
            Animation["Idle3"].layer = 1;

            //Rotation bodyf
            SprintRender.transform.localRotation = Quaternion.Euler(0, -90, 0);
        }

        protected override void FixedUpdate()
        {
            // Steering is skipped without a rigidbody or without network authority, and paused
            // while stunned, dead or bitten. The torque gains are 60 for forward and 40 for up,
            // and the torque fades as the axes align.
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
            // Weights refresh only after more than 0.03 s has built up; the dead/stunned return
            // leaves updateTime unreset and skips the punch block.
            if (this.updateTime > 0.03f)
            {
                if (this.Dead || this.Stunned)
                {
                    this.Animation.Stop();
                    return;
                }
                else if (base.MediumDetail)
                {
                    // Sprinting shows Swim plus full Walk2 leg motion and full Flipping; the
                    // sprint term in the target is always 0.2 here.
                    if (this.IsSprinting)
                    {
                        float target = (!this.IsSwimming) ? 0f : (0.5f + this.Magnitude / this.MovemSpeed / this.MovemSpeed + ((!this.IsSprinting) ? 0f : 0.2f));
                        this.SwimSpeed += (target - this.SwimSpeed) * Time.deltaTime * 5f;
                        this.Animation.Blend("Idle", 1f - this.SwimSpeed);
                        this.Animation.Blend("Swim", this.SwimSpeed);
                        this.Animation.Blend("Walk", 0f);
                        this.Animation.Blend("Walk2", 1);
                        this.Animation["Swim"].speed = 1f + this.SwimSpeed / (3f + Scale * 5f) + ((!this.IsSprinting) ? 0f : 0.8f);
                        this.Animation.Blend("Flipping", 1);
                    }
                    else
                    {
                        // On foot, Walk takes the SwimSpeed weight, Walk2 is off and Flipping runs
                        // at half of SwimSpeed, for example 0.4 when SwimSpeed is 0.8.
                        float target = (!this.IsSwimming) ? 0f : (0.5f + this.Magnitude / this.MovemSpeed / this.MovemSpeed + ((!this.IsSprinting) ? 0f : 0.2f));
                        this.SwimSpeed += (target - this.SwimSpeed) * Time.deltaTime * 5f;
                        this.Animation.Blend("Idle", 1f - this.SwimSpeed);
                        this.Animation.Blend("Walk", this.SwimSpeed);
                        this.Animation.Blend("Walk2", 0);
                        this.Animation.Blend("Swim", 0f);
                        this.Animation["Walk"].speed = 1f + this.SwimSpeed / (3f + Scale * 5f) + ((!this.IsSprinting) ? 0f : 0.8f);
                        this.Animation.Blend("Flipping", 0.5f * SwimSpeed);
                    }
                }
                if (base.HighDetail)
                {
                    // When not swimming, a 5% roll per tick fades out the current idle and fades
                    // in one of Idle0–Idle3, picked by Random.Range(0, 4); the pick can repeat the
                    // same clip. While swimming, the current idle is faded out.
                    if (!this.IsSwimming)
                    {
                        if (Chance(5))
                        {
                            this.Animation.Blend(RandomAnim, 0);
                            RandomAnim = "Idle" + Random.Range(0, 4);
                            this.Animation.Blend(RandomAnim, 1);
                        }
                    }
                    else
                    {
                        this.Animation.Blend(RandomAnim, 0);
                    }
                }
                this.updateTime = 0f;
            }
            if (base.MediumDetail)
            {
                // While the action object is active, Punch is frozen at MouthStrenght/2 seconds,
                // so MouthStrenght 1 shows the pose at 0.5 s. Otherwise it fades out and its speed
                // returns to 1.
                bool actionActive = this.Action != null && this.Action.gameObject.activeSelf;
                this.Animation.Blend("Punch", (!actionActive) ? 0f : 1f);
                this.Animation["Punch"].speed = (!actionActive) ? 1f : 0f;
                if (actionActive)
                {
                    this.Animation["Punch"].time = this.MouthStrenght / 2f;
                }
            }
        }
        protected override void Movement()
        {
            

            // Dead creatures skip everything, including base.Movement, which here runs after this
            // method's own forces.
            if (this.Dead)
            {
                return;
            }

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
                {// Water movement
                    if (this.Group != null && !IsContolledExternaly)
                    {
                        this.StayWithGroup();
                    }
                    Vector3 eulerAngles = this.TargetRotation.eulerAngles;
                    // Roll eases toward 0 by at most 0.85 degrees per call, or 0.1 when controlled
                    // externally.
                    this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, Quaternion.Euler(new Vector3(eulerAngles.x, eulerAngles.y, 0f)), (!IsContolledExternaly) ? 0.85f : 0.1f);
                    Vector3 velocity = base.transform.InverseTransformDirection(this.rigidbody.velocity);
                    // 10% of the local sideways and vertical velocity is moved into forward speed;
                    // local (0, 3, 0) gets a change of (0, -0.3, 0.3).
                    this.rigidbody.AddRelativeForce(new Vector3(-velocity.x, -velocity.y, Mathf.Abs(velocity.y) + Mathf.Abs(velocity.x)) * 0.1f, ForceMode.VelocityChange);
                }
            }
            RaycastHit raycastHit;
            // The ground probe runs along body-down for 0.5·Scale, and ApplyGravity reads the
            // stored result.
            this._grounded = Physics.Raycast(base.Position, base.transform.up * -1f, out raycastHit, this.Scale * 0.5f, layerMask);
            // Sprint thrust is a separate check, not part of the grounded chain, so a creature
            // that is sprinting, swimming and grounded gets both pushes. Example: CurrentSpeed 10
            // gives thrust 20, a push of 10 costing 0.04 Energy, plus another push of 10 from the
            // grounded branch.
            if (this.IsSprinting && this.IsSwimming)
            {
                float thrust = 2f * this.CurrentSpeed;
                this.Energy -= thrust / 500f;
                this.rigidbody.AddRelativeForce(this.GoVector * thrust / 2f, ForceMode.VelocityChange);
            }
            if (this._grounded)
            {
                if (this.IsSwimming)
                {
                    float thrust = 2f * this.CurrentSpeed;
                    this.rigidbody.AddRelativeForce(this.GoVector * thrust / 2f, ForceMode.VelocityChange);
                }
            }
            else if (Physics.Raycast(base.Position, base.transform.up * -1f, out raycastHit, this.Scale * 1.5f, layerMask))
            {
                // A surface within 1.5·Scale below pulls the body along 0.6 of the reversed
                // normal.
                this.rigidbody.AddForce(-raycastHit.normal * 0.6f, ForceMode.VelocityChange);
            }
            else
            {
                if (!IsContolledExternaly)
                {
                    this.TargetRotation.x = this.TargetRotation.x * -1f;
                }
                // With nothing below, the x component of the TargetRotation quaternion is negated
                // and a downward acceleration of 9 is added on top of ApplyGravity's pull.
                this.rigidbody.AddForce(Vector3.down * 9f, ForceMode.Acceleration);
            }
            base.Movement();
        }
        //Group move
        protected virtual void StayWithGroup()
        {
            // The group point comes from this class's Center(), while Density, Direction and
            // Leader still come from Group. The turn is at most 3 degrees per call, and only when
            // outside Density.
            if (Vector3.Distance(Position, Center()) > Group.Density)
            {
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(Center() + Group.Direction - Position, base.transform.up), 3f);
                IsSwimming = true;
                IsSprinting = Group.Leader.IsSprinting;
            }
        }
        protected override void RandomMovement(float ACTION = 1)
        {
            // Activity scales a 5% chance to start swimming and a 10% chance to turn; a final 10%
            // chance can stop swimming in the same call.
            if (Chance(5f * Activity))
            {
                IsSwimming = true;
                GoVector = Vector3.forward;
            }
            if (Chance(10f * Activity))
            {
                RaycastHit hit;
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
            // In 10% of calls a ray reaching 1.5·Scale + 1 + Magnitude probes a random direction
            // between forward and body-down. On a hit, the heading turns up to 2 degrees toward
            // the normal twice, with world up and then world down as the hint.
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
                this.rigidbody.AddForce(Vector3.down * 9f, ForceMode.Acceleration);
            }
        }
        protected override void EatTarget()
        {
            if (Group != null) // Needed to stop groups from eating too much
            {
                // TargetToEat.Position is read before any null check, so a grouped shrimp needs a
                // non-null target here.
                float distanceFromGroup = Vector3.Distance(TargetToEat.Position, Group.Center);
                if (distanceFromGroup > 5f) // if we are trying to eat something too far from the group, let it go.
                {
                    // Dropping the target also stops swimming.
                    IsSwimming = false;
                    TargetToEat = null;
                    return;
                }
            }
            // For a large, close Predator, the shrimp backs off while turning up to 8 degrees per
            // call to face it. Two independent 10% rolls set and then clear swimming, so the later
            // roll wins when both hit; no attack is cast and sprint is not set.
            if (TargetToEat is Predator && TargetToEat.Scale > Scale * 1.5f && Vector3.Distance(TargetToEat.Position, Position) < 1f)
            {
                GoVector = Vector3.back;
                if (Chance(10f))
                {
                    IsSwimming = true;
                }
                if (Chance(10f))
                {
                    IsSwimming = false;
                }
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEat.Position - Position, base.transform.up), 8f);
                if (Chance(15f + 10f * Skill * Activity))
                {
                    Vector3 euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler.x + Random.Range(-90f, 90f), euler.y + Random.Range(-90f, 90f), euler.z)), 0.5f);
                }
            }
            else
            {
                // Every other case, including a null target, goes to base.EatTarget with forward
                // thrust.
                GoVector = Vector3.forward;
                base.EatTarget();
            }
        }
        protected override void Escape()
        {
            // A threat smaller than 1.5·Scale is faced while backing away, without setting sprint.
            // The attack's second argument is Random.Range(0, 100) > 50, which is true for 51–99,
            // 49 of 100 values.
            if (TargetToEscape.Scale < Scale * 1.5)
            {
                GoVector = Vector3.back;
                IsSwimming = true;
                if (Chance(25f))
                {
                    Cast(DamageAction, UnityEngine.Random.Range(0, 100) > 50);
                }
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
            // Only when the base search finds nothing, the first LivingEntity in View smaller than
            // 1.5·Scale is taken, skipping any MantisShrimp.
            base.FindTargetToEat();
            if (TargetToEat == null && View != null)
            {
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    ActiveThing activeThing = View.thingsIn[i];
                    if (activeThing is LivingEntity && activeThing.Scale < Scale * 1.5f && !(activeThing is MantisShrimp))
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

        private float updateTime;

        /// <summary>
        /// Smoothed weight that drives the Idle, Swim, Walk and Flipping blends.
        /// </summary>
        private float SwimSpeed;

        /// <summary>
        /// Name of the idle clip currently blended in; it starts at Idle0 and Update replaces it
        /// with one of Idle0–Idle3.
        /// </summary>
        private string RandomAnim = "Idle0";

    }

}
