/*
 * Drives a penguin that is either swimming or standing on ground. FixedUpdate casts a ray down
 * while above water level, sets Standing, and stores the ground hit. When Standing changes, it
 * resizes the capsule collider and reapplies drag. The other overrides read Standing and hit. The
 * animation code picks Stand or Swim clips and aligns the model to the ground normal. The swim
 * code pushes along the model's facing when standing, or along GoVector when swimming. The torque
 * code builds its target rotation from the surface normal. RandomMovement steers by oxygen level.
 * Without authority in networked play, FixedUpdate returns early, so Standing and hit keep their
 * last values.
 */
using System;
using Assets.Code.Things;
using Assets.Code.GameLogic.Things.SpecialFishes;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class Penguin : Fish
    {
        private AirBreathing breathing;

        private bool Standing;
        float RandomTime;

        /// <summary>
        /// Last ground raycast result. It is read only while Standing, by UpdateSwimAnim and
        /// TorqueRigid.
        /// </summary>
        RaycastHit hit;
        protected override void Start()
        {
            base.Start();
            breathing = GetComponent<AirBreathing>();

            // Limits the OpenMouth clip to the bone two levels above _head, so it can blend over
            // the walk and idle clips.
            Animation["OpenMouth"].AddMixingTransform(_head.transform.parent.parent);
        }

        protected override void Update()
        {
            base.Update();

            if (IsSwimming)
            {
                var RandRot = TargetRotation.eulerAngles;

                // Yaw wobble of ±200 degrees, or ±50 when externally controlled. cos(time*5)
                // repeats about every 1.26 s. The Lerp below applies only a deltaTime fraction of
                // it each frame.
                if (!IsContolledExternaly)
                    RandRot.y += Mathf.Cos(Time.time * 5f) * 200f;
                else
                    RandRot.y += Mathf.Cos(Time.time * 5f) * 50f;

                if (!IsMyPlayer)
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(RandRot), Time.deltaTime);
            }
        }

        protected override void UpdateSwimAnim()
        {
            RandomTime -= Time.deltaTime;

            if (Standing)
            {
                if (IsSwimming)
                {
                    if (IsSprinting)
                        Animation.CrossFade("Run-Stand", 0.3f);
                    else
                        Animation.CrossFade("Walk-Stand", 0.3f);
                }
                else
                {
                    if (RandomTime < 0)
                    {
                        Animation.CrossFade("Idle-Stand", 0.3f);
                        // Range(0,100) on ints returns 0–99, so only 96–99 pass: 4% per eligible
                        // frame. The hold time is (0.5–3)*(0.1–1), which gives 0.05–3 s, and the
                        // clip is one of Random0, Random1 or Random2.
                        if (UnityEngine.Random.Range(0, 100) > 95)
                        {
                            RandomTime = UnityEngine.Random.Range(0.5f, 3f) * UnityEngine.Random.Range(0.1f, 1f);
                            Animation.CrossFade("Random" + UnityEngine.Random.Range(0, 3) + "-Stand", 0.3f);
                        }
                    }
                }

                // The target first tilts up onto the ground normal, then yaws about that normal by
                // the target yaw. The same 90° Y offset as the swim pose is then applied.
                var QAn = Quaternion.AngleAxis(TargetRotation.eulerAngles.y, hit.normal);
                var QQ = Quaternion.FromToRotation(Vector3.up, hit.normal);

                var targetQ = QAn * QQ;

                // Eases the model toward the ground hit point, expressed in this object's local
                // space.
                Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition, transform.InverseTransformPoint(hit.point), Time.deltaTime);
                Animation.transform.rotation = Quaternion.Lerp(Animation.transform.rotation, targetQ * Quaternion.Euler(0,90,0),  Time.deltaTime * 3f);
            }
            else
            {
                if (IsSwimming)
                    Animation.CrossFade("Walk-Swim", 0.3f);

                else
                    Animation.CrossFade("Idle-Swim", 0.3f);

                Animation.transform.localPosition = Vector3.Lerp(Animation.transform.localPosition, Vector3.zero, Time.deltaTime);
                Animation.transform.localRotation = Quaternion.Lerp(Animation.transform.localRotation, Quaternion.Euler(0, 90, 0), Time.deltaTime);
            }

            // Example: swimming, not sprinting, Scale 3 and modifier 1 gives 1.5/(1+1) = 0.75.
            // Sprinting as well gives 3.5/2 = 1.75. When not swimming the speed is 0, which
            // freezes these clips.
            var sWalk = ((IsSwimming ? 1.5f : 0f) + (IsSprinting ? 2f : 0f)) / (1f + Scale / 3f) * SwimAnimSpeedModifier;
            Animation["Walk-Stand"].speed = sWalk;

            Animation["Run-Stand"].speed = sWalk;
            Animation["Walk-Swim"].speed = sWalk;
        }

        protected override void OnAttemptToSwim()
        {
            if (IsSwimming)
            {
                // The sprint factor with Energy 0.5 and _scale 1 is 2*1*1 = 2; _scale is clamped
                // to 0.7–1.3 here. Standing multiplies by 3*Scale, swimming by 2.
                var CurrSpeed = DragBoost * GlobalFishSpeed * CurrentSpeed *
                    (IsSprinting ? 2.0f * (0.5f + Energy) * Mathf.Clamp(_scale, .7f, 1.3f) : 1.0f) *
                    TotalSpeedModfier * (Standing ? 3.0f * Scale : 2.0f);

                // Sprinting drains Energy by the same amount that drives the force.
                if (IsSprinting)
                    this.Energy -= CurrSpeed;
                
                if (!Standing)
                    rigidbody.AddRelativeForce(GoVector * CurrSpeed * FixedDeltaTime() * 500 * (1f - Slow), ForceMode.VelocityChange);

                if (Standing)
                {
                    // Standing speed becomes 0.5 when sprinting, or 0.5*0.36 = 0.18 when walking.
                    // The push runs along the model's -right axis, which follows the animated
                    // ground-aligned rotation.
                    CurrSpeed *= 0.5f;

                    if (!IsSprinting) CurrSpeed *= 0.36f;

                    rigidbody.AddForce(Animation.transform.rotation * -Vector3.right * CurrSpeed * FixedDeltaTime() * 500 * (1f - Slow), ForceMode.VelocityChange);
                }
            }
            else
            {
                // Idle on ground, velocity loses 10% per call unless RigidControll is set.
                if (Standing && !RigidControll)
                    rigidbody.velocity *= 0.9f;
            }
        }

        protected override void SetupDrag()
        {
            // Drag is 0.75 while swimming and 1 while standing, both scaled by DragBoost.
            var value = !Standing ? 0.75f : 1f;

            GetComponent<Rigidbody>().drag = value * DragBoost;
            GetComponent<Rigidbody>().angularDrag = value * DragBoost;
        }

        protected override void ApplyGravity()
        {
            // Extra downward velocity of 1 per call applies only when above water level and not
            // standing.
            if (!Standing && IsAboveWaterLevel && rigidbody != null)
                this.rigidbody.AddForce(Vector3.down, ForceMode.VelocityChange);
        }

        protected override void SeekFood()
        {
            base.SeekFood();
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // Offline, every instance runs ground detection. In networked play, only the instance
            // with authority does.
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!hasAuthority)
                    return;
            }

            bool OldStanding = Standing;

            Standing = false;
            // The ray starts 1 unit above the pivot and reaches 1.5*Scale. At Scale 1 it ends 0.5
            // below the pivot.
            if (IsAboveWaterLevel && Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 1.5f * Scale, layerMask))
            {
                Standing = true;
            }

            if (Standing)
            {
                // Example at Scale 1: a hit at distance 1.3 is beyond 1.1, so the penguin is
                // pulled down to keep contact.
                if (hit.distance > 1.1f * Scale)
                    rigidbody.AddForce(Vector3.down * 0.3f, ForceMode.VelocityChange);
            }

            if (OldStanding != Standing)
            {
                if (Standing)
                {
                    // Runs only on transitions, so halving on landing and doubling on leaving
                    // restores the original radius.
                    GetComponent<CapsuleCollider>().radius *= 0.5f;
                }
                else
                    GetComponent<CapsuleCollider>().radius *= 2f;

                SetupDrag();
            }

            if (Chance(20) && !IsMyPlayer)
                IsSwimming = true;
        }

        protected override void DodgeObtacle()
        {
            RaycastHit forwardHit;

            // On about 70% of calls, a ray along Forward with ±1 random jitter per axis looks
            // 2.5*Scale + 1 + Magnitude ahead. On a hit, the target turns up to 10° toward the
            // surface normal twice, with up and then down as the hint.
            if (UnityEngine.Random.Range(0f, 100f) < 70f && Physics.Raycast(new Ray(this.Position, this.Forward + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f))),
                    out forwardHit, 2.5f * Scale + 1 + Magnitude, layerMask))
            {
                var reflect = forwardHit.normal;

                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(reflect, Vector3.up), 10f);
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(reflect, Vector3.down), 10f);
            }
        }

        protected override void RotateToTargetFree()
        {
            if (RigidControll)
                return;

            // Angular velocity is cleared, roll is eased toward 0, and the body is rotated
            // directly by MoveRotation.
            rigidbody.angularVelocity = Vector3.zero;

            var euler = TargetRotation.eulerAngles;
            TargetRotation = Quaternion.RotateTowards(TargetRotation,
                Quaternion.Euler(new Vector3(euler.x, euler.y, 0)), 3f * Time.deltaTime * (!IsContolledExternaly ? 0.85f : 1f));
            rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime * 5f));
        }

        protected override void TorqueRigid()
        {
            // Torque pulses with clip time. Swimming uses Walk-Swim time mod 3, giving 0–3.
            // Standing uses Walk-Stand time mod 0.4 times 3, giving 0–1.2. When the clip time is
            // 0, no torque is applied.
            float AnimMultiplier = 1f;

            if (!Standing)
                AnimMultiplier *= Animation["Walk-Swim"].time % 3f;

            if (Standing)
                AnimMultiplier *= Animation["Walk-Stand"].time % 0.4f * 3f;

            if (Standing)
            {
                var euler = TargetRotation.eulerAngles;
                var QAxis = Quaternion.FromToRotation(Vector3.up, hit.normal);

                // Standing keeps only the target yaw, re-expressed around the ground normal.
                TargetRotation = Quaternion.AngleAxis(euler.y, hit.normal) * QAxis;
            }
            else
            {
                TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, FixedDeltaTime() * 2);
            }

            // Torque is skipped when the axes are within 0.3 of perpendicular. The cross product
            // grows with the sine of the angle, and dividing by Scale makes larger penguins turn
            // more weakly.
            if (Mathf.Abs(Vector3.Dot(this.Forward, TargetRotation * Vector3.forward)) > 0.3f)
            {
                rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * AnimMultiplier * 5f * DragBoost / Scale, ForceMode.VelocityChange);
            }

            if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.3f)
            {
                rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation * Vector3.up) * AnimMultiplier * 5f * DragBoost / Scale, ForceMode.VelocityChange);
            }
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            base.RandomMovement(ACTION);

            if (!Standing && Chance(10))
            {
                var euler = TargetRotation.eulerAngles;

                // Below 0.3 oxygen the nose points up (-80° pitch). Above 0.9 it points down
                // (80°). In between, the target is unchanged.
                if (breathing.Oxygen < .3f)
                    TargetRotation = Quaternion.Euler(-80f, euler.y, 0);
                else
                if (breathing.Oxygen > 0.9f)
                    TargetRotation = Quaternion.Euler(80f, euler.y, 0);
            }

            if (Standing && Chance(5))
            {
                // While standing, the target turns up to 15° toward the fixed world point (1024,
                // 1024, 0).
                TargetRotation = Quaternion.RotateTowards(
                    TargetRotation,
                    Quaternion.LookRotation(new Vector3(1024, 1024, 0) - Position), 15f);
            }
        }
    }
}
