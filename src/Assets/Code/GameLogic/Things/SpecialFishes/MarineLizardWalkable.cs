/*
 * Extends the marine lizard with walking on ground. FixedUpdate raycasts down to set Standing,
 * halves or restores the capsule radius on each change, and randomly starts and stops AI movement.
 * UpdateSwimAnim uses that hit in one of two ways: above water it walks kinematically and snaps
 * body and model to the ground, and underwater it blends swim clips and lays the model on the
 * seabed. Gravity, free rotation and swim impulses are adjusted to match the Standing state.
 */
using Assets.Code.GameLogic.Things.Extensions;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class MarineLizardWalkable : MarineLizard
    {
        /// <summary>
        /// Seconds before another idle variation may be picked. It counts down each frame and is
        /// zeroed while walking.
        /// </summary>
        float RandomTime;
        /// <summary>
        /// Ground hit from the last FixedUpdate raycast. UpdateSwimAnim reads its point and normal,
        /// so they can be one physics step old.
        /// </summary>
        RaycastHit hit;
        /// <summary>
        /// Probe result under the next step position while walking on land.
        /// </summary>
        RaycastHit _helpHit;

        bool _standing;
        public bool Standing
        {
            get
            {
                return _standing;
            }
            set
            {
                if (value != _standing)
                {
                    _standing = value;
                }
            }
        }
        AutoTailSwim tail;
        /// <summary>
        /// Angle between the target and the slope-following rotation. It is updated only while
        /// walking underwater without sprinting, and FixedUpdate presses toward ground only while
        /// it is under 20.
        /// </summary>
        float standAngle;

        public MarineLizardWalkable()
            : base()
        {
        }

        protected override void Start()
        {
            base.Start();
            tail = GetComponentInChildren<AutoTailSwim>();
        }

        protected override void UpdateSwimAnim()
        {
            // When IsNerfed and NerfTime() both hold, movement stops.
            if (IsNerfed && NerfTime())
                IsSwimming = false;

            // Roll is eased out of the target. If the target is more than 150 degrees from the
            // body, it is pulled back to exactly 150, so 170 becomes 150.
            Vector3 rotVec = this.TargetRotation.eulerAngles;
            rotVec.z = 0;
            this.TargetRotation = Quaternion.Lerp(this.TargetRotation, Quaternion.Euler(rotVec), Time.deltaTime);

            float angle = Quaternion.Angle(this.TargetRotation, transform.rotation);
            if (angle > 150)
                this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, transform.rotation, angle - 150);

            RandomTime -= Time.deltaTime;

            if (Standing && IsAboveWaterLevel)
            {
                // On land the rigidbody is kinematic and the tail is disabled, so the code below
                // moves and rotates the body rather than physics.
                rigidbody.isKinematic = true;
                GetComponentInChildren<AutoTailSwim>().enabled = false;
                if (IsSwimming)
                { /*Walking*/
                    // Zeroing RandomTime lets idle animation resume on the first frame after
                    // walking stops.
                    RandomTime = 0f;

                    if (IsSprinting)
                        Animation.CrossFade("Stand-Walk", 0.3f);
                    else
                        Animation.CrossFade("Stand-Walk", 0.3f);
                }
                else if (this.RandomTime < 0f)
                {
                    // The idle clip gains the suffix Heated when PassiveValue exceeds 0.9.
                    // Random.Range(0, 100) above 98 passes only on 99, about once per 100 frames.
                    // It then plays Stand-R0, R1 or R2 and blocks idle for 2 to 4 seconds times
                    // 0.7 to 1.3, or a fifth of that for R2.
                    Animation.CrossFade("Stand-Idle" + (PassiveValue > 0.9f ? "Heated" : string.Empty), Random.Range(0.3f, 0.9f));

                    if (Random.Range(0, 100) > 98)
                    {
                        int randomAnim = Random.Range(0, 3);
                        RandomTime = Random.Range(2f, 4f) * Random.Range(0.7f, 1.3f);

                        if (randomAnim == 2)
                            RandomTime *= 0.2f;

                        Animation.CrossFade("Stand-R" + randomAnim, Random.Range(0.3f, 0.9f));
                    }
                }

                Vector3 point = hit.point;
                Vector3 normal = hit.normal;

                // The coefficient swings between 0.25 and 1.25 twice per walk cycle, so motion
                // surges with the steps. Sprinting scales it by 1 plus Energy.
                float animationCoeficient = 0.25f + Mathf.Abs(Mathf.Cos((Mathf.PI / 4 + Animation["Stand-Walk"].time / Animation["Stand-Walk"].length) * Mathf.PI * 2));
                animationCoeficient *= (!IsSprinting ? 1f : 1f + 1f * Energy);

                if (IsSwimming)
                {
                    // The probe starts Scale above the body, shifted 0.2 along the rotated
                    // GoVector, and reaches down 2 times Scale. On a hit the body moves toward the
                    // point plus 0.2 up, and the walk clip speed becomes GoVector.z over Scale, so
                    // 1 at scale 2 gives 0.5. Without a hit, the body heads for the FixedUpdate
                    // hit nudged forward.
                    if (Physics.Raycast(this.transform.position + Vector3.up * this.Scale + (IsSwimming ? 1 : 0) * (transform.rotation * GoVector * 0.2f), Vector3.down, out _helpHit, 2 * Scale, layerMask))
                    { /*Stepped on terrain*/
                        point = _helpHit.point;
                        normal = _helpHit.normal;
                        transform.position = Vector3.MoveTowards(transform.position, point + Vector3.up * 0.2f, Time.deltaTime * 1.3f * animationCoeficient);
                        this.Animation["Stand-Walk"].speed = this.GoVector.z * (!IsSprinting ? 1f : 1f + 1f * Energy) / this.Scale;
                    }
                    else
                        transform.position = Vector3.MoveTowards(transform.position, point + Vector3.up * 0.2f + this.Forward * 0.2f, Time.deltaTime * (!IsSprinting ? 2 : 4) * animationCoeficient); /*Walking midair*/

                    // Sprinting on land drains Energy at 0.2 per second.
                    if (IsSprinting)
                        this.Energy -= Time.deltaTime / 5f;

                    transform.rotation = Quaternion.RotateTowards(this.transform.rotation, TargetRotation, Time.deltaTime * 45);
                }

                // Only the model eases to the ground point. Its rotation is the yaw about the
                // normal times the tilt from up to the normal, so it lies on slopes while the root
                // keeps its heading.
                this.Animation.transform.localPosition = Vector3.Lerp(this.Animation.transform.localPosition, this.transform.InverseTransformPoint(point), Time.deltaTime * 8 * animationCoeficient);

                Vector3 previousRotation = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, transform.eulerAngles.z);
                Quaternion yawRotation = Quaternion.AngleAxis(previousRotation.y, normal);
                Quaternion fromToRot = Quaternion.FromToRotation(Vector3.up, normal);
                Quaternion finalRot = yawRotation * fromToRot;
                this.Animation.transform.rotation = Quaternion.Lerp(this.Animation.transform.rotation, finalRot * Quaternion.Euler(0, 0, 0), Time.deltaTime * 8 * animationCoeficient);
            }
            else
            { /*Swimming*/
                // Underwater the tail eases toward a bend of 25 on x when standing and straightens
                // otherwise.
                if (this._standing)
                    tail.Bend = Vector3.Lerp(tail.Bend, new Vector3(25, 0, 0), Time.deltaTime * 2);
                else
                    tail.Bend = Vector3.Lerp(tail.Bend, new Vector3(0, 0, 0), Time.deltaTime * 2);

                // This reverses the on-land setup every frame the lizard is underwater or not
                // standing.
                rigidbody.isKinematic = false;
                GetComponentInChildren<AutoTailSwim>().enabled = true;

                if (IsSwimming)
                { /*Walking seabed*/
                    if (Standing)
                    {
                        Animation.CrossFade("Swim-WalkWalk", 0.3f);
                        // The seabed walk clip speed follows Magnitude, so a Magnitude of 3 gives
                        // 2.
                        Animation["Swim-WalkWalk"].speed = Magnitude / 1.5f;
                    }
                    else
                        Animation.CrossFade("Swim-Walk", 0.3f);
                }
                else
                {
                    if (Standing)
                        Animation.CrossFade("Swim-Stand", 0.3f); /*Normal water standing purpose*/
                    else
                        Animation.CrossFade("Swim-Idle", 0.3f);
                }

                if (Standing)
                { /*Standing in general*/
                    Vector3 point = hit.point;
                    Vector3 normal = hit.normal;

                    // Underwater the model rests 0.3 times Scale above the hit along its normal,
                    // and it aligns more slowly than on land.
                    this.Animation.transform.localPosition = Vector3.Lerp(this.Animation.transform.localPosition, this.transform.InverseTransformPoint(point) + normal * this.Scale * 0.3f, Time.deltaTime);

                    Quaternion yawRotation = Quaternion.AngleAxis(transform.eulerAngles.y, normal);
                    Quaternion fromToRot = Quaternion.FromToRotation(Vector3.up, normal);

                    Quaternion finalRot = yawRotation * fromToRot;
                    this.Animation.transform.rotation = Quaternion.Lerp(this.Animation.transform.rotation, finalRot, Time.deltaTime);

                    /*Walking slope*/
                    if (IsSwimming && !IsSprinting)
                    {
                        // The slope heading is the right axis crossed with the normal, which
                        // points forward along the surface. AI always follows it, while the local
                        // player is steered only when the target is within 20 degrees of it.
                        Quaternion slopeRot = Quaternion.LookRotation(Vector3.Cross(this.transform.right, normal));

                        standAngle = Quaternion.Angle(TargetRotation, slopeRot);

                        if (!IsMyPlayer || standAngle <= 20f)
                        {
                            TargetRotation = Quaternion.RotateTowards(TargetRotation, slopeRot, Time.deltaTime * 30);
                            TargetRotation = Quaternion.Lerp(TargetRotation, slopeRot, Time.deltaTime * (!IsMyPlayer ? 3f : 2f));
                        }
                    }
                }
                else
                {
                    // Not standing, so the model eases back to the root's origin with no local
                    // rotation.
                    this.Animation.transform.localPosition = Vector3.Lerp(this.Animation.transform.localPosition, Vector3.zero, Time.deltaTime * 3);
                    Animation.transform.localRotation = Quaternion.Lerp(Animation.transform.localRotation, Quaternion.Euler(0f, 0f, 0f), Time.deltaTime * 3);
                }
            }
        }

        protected override void ApplyGravity()
        {
            // Only when airborne above water, each step adds a velocity change of 0.5 down and
            // 0.15 forward, and the target turns toward the velocity so the lizard noses along its
            // fall.
            if (!Standing && IsAboveWaterLevel && this.rigidbody != null)
            {
                rigidbody.AddForce((Vector3.down + this.Forward * 0.3f) * 0.5f, ForceMode.VelocityChange);
                this.TargetRotation = Quaternion.Lerp(this.TargetRotation, Quaternion.LookRotation(this.rigidbody.velocity), Time.fixedDeltaTime * 3f);
            }
        }

        /// <summary>
        /// Rotates only when in water
        /// </summary>
        protected override void RotateToTargetFree()
        {
            // This returns only when standing above water, so a lizard falling through air still
            // rotates.
            if (Standing && IsAboveWaterLevel)
                return;

            base.RotateToTargetFree();
        }

        protected override void OnAttemptToSwim()
        {
            // On land a swim attempt only damps velocity by 10 percent and leaves the movement to
            // the walking code.
            if (IsAboveWaterLevel && Standing)
            {
                rigidbody.velocity *= .9f;
            }
            else
            {
                if (Standing)
                {
                    // A lizard standing underwater damps velocity by 20 percent and then takes
                    // five base impulses in total, against one when not standing.
                    rigidbody.velocity *= .8f;

                    base.OnAttemptToSwim();
                    base.OnAttemptToSwim();
                    base.OnAttemptToSwim();
                    base.OnAttemptToSwim();
                }

                base.OnAttemptToSwim();
            }
        }

        /// <summary>
        /// Changes standing of the fish, and also impacts collider radius with appliance, checking height with raycast
        /// </summary>
        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!hasAuthority)
                    return;
            }

            // Standing is cleared and recomputed every step, and wasStanding keeps the old value
            // for the change check.
            bool wasStanding = this.Standing;
            this.Standing = false;

            // Footing needs oxygen above 0.3, the level below which the base class turns upward,
            // and a ray from 0.2 times Scale up that reaches Scale down. Above water the slope
            // must be under 35 degrees, while underwater any slope counts.
            if (breathing.Oxygen > 0.3f && Physics.Raycast(this.transform.position + Vector3.up * 0.2f * Scale, Vector3.down, out hit, 1 * Scale, layerMask))
            {
                if (Vector3.Angle(Vector3.up, this.hit.normal) < 35 || !IsAboveWaterLevel)
                    this.Standing = true;
            }

            // A standing lizard more than half its scale above the hit, with standAngle under 20,
            // gets a unit velocity change into the surface. At scale 2 this applies beyond 1 unit.
            if (this.Standing && this.hit.distance > 0.5f * Scale && standAngle < 20f)
                this.rigidbody.AddForce(this.hit.normal * -1, ForceMode.VelocityChange);

            // The radius halves on gaining footing and doubles on losing it, so each pair restores
            // it, and SetupDrag runs only on a change.
            if (wasStanding != this.Standing)
            {
                if (this.Standing)
                    GetComponent<CapsuleCollider>().radius = GetComponent<CapsuleCollider>().radius * 0.5f;
                else
                    GetComponent<CapsuleCollider>().radius = GetComponent<CapsuleCollider>().radius * 2;

                this.SetupDrag();
            }

            // For AI, two independent Chance(5 times Activity) rolls stop and then start swimming.
            // When both pass, the later start wins.
            if (Chance(5 * Activity) && !IsMyPlayer)
                this.IsSwimming = false;

            if (Chance(5 * Activity) && !IsMyPlayer)
                this.IsSwimming = true;
        }

        #region UNET Serialization/Deserialization

        void UNetVersion()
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
