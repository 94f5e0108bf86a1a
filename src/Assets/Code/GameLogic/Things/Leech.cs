/*
 * Drives a leech creature built on LivingEntity: physics steering, animation blending, and
 * feeding, fleeing and wandering AI. FixedUpdate applies torque that turns the rigidbody toward
 * TargetRotation. The AI methods and Movement only rewrite TargetRotation, GoVector, IsSwimming
 * and IsSprinting, and FixedUpdate then acts on them. Movement also casts a ground ray and stores
 * the result in _grounded, which ApplyGravity reads to decide on extra downward pull. Update turns
 * the movement state into Idle/Walk/Swim weights at most about every 0.03 s, and sets the mouth
 * pose every frame.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things
{
    public class Leech : LivingEntity
    {
        /// <summary>
        /// True when a ray along the leech's own down axis hits layerMask within Scale * 0.5;
        /// written in Movement and read by ApplyGravity.
        /// </summary>
        bool _grounded;

        protected override void Start()
        {
            base.Start();

        }

        /// <summary>
        /// Seconds gathered since the animation weights were last updated; reset to 0 after each
        /// pass.
        /// </summary>
        float updateTime;

        /// <summary>
        /// Smoothed blend weight shared by Idle and the active Swim or Walk clip, eased toward
        /// blendSpeed on each pass.
        /// </summary>
        float SwimSpeed;

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // Offline both flags are false, so steering runs; when networked, only the instance
            // with authority applies torque.
            if ((CustomNetworkManager.IsClient || CustomNetworkManager.IsServer) && !hasAuthority) return;

            if (!Stunned && !Dead && Bitten.Count == 0)
            {
                // The cross product of current and target forward gives the turn axis, and its
                // length grows with the angle between them. The up-axis correction below uses the
                // same scheme with a weaker gain (40 against 60).
                if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation * Vector3.forward)) > 0.01f)
                {
                    rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * 60, ForceMode.Acceleration);
                }
                if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 0.01f)
                {
                    rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation * Vector3.up) * 40, ForceMode.Acceleration);
                }
            }
        }

        protected override void Update()
        {
            base.Update();

            updateTime += Time.deltaTime;

            if (updateTime > 0.03f)
            {
                // The return comes before updateTime is reset, and it also skips the mouth pose
                // below.
                if (Dead)
                {

                    Animation.Stop();
                    return;
                }

                if (MediumDetail)
                {
                    if (IsSprinting)
                    {
                        // Magnitude is divided by MovemSpeed twice. For example, swimming with
                        // Magnitude 2, MovemSpeed 2 and sprinting gives 0.5 + 0.5 + 0.2 = 1.2;
                        // when not swimming it is 0.
                        float blendSpeed = IsSwimming ? ((0.5f) + (Magnitude / MovemSpeed / MovemSpeed) + (IsSprinting ? 0.2f : 0)) : 0;
                        // Exponential ease using this frame's deltaTime, not updateTime: at
                        // deltaTime 0.02 the weight closes 10% of the gap per pass.
                        SwimSpeed += (blendSpeed - SwimSpeed) * Time.deltaTime * 5;

                        Animation.Blend("Idle", 1 - SwimSpeed);

                        Animation.Blend("Swim", SwimSpeed);
                        Animation.Blend("Walk", 0);
                        // With Scale 1, SwimSpeed 1 and sprinting: 1 + 1/8 + 0.8 = 1.925. A larger
                        // Scale shrinks the SwimSpeed term.
                        Animation["Swim"].speed = 1 + SwimSpeed / (3 + Scale * 5) + (IsSprinting ? 0.8f : 0);
                    }
                    else
                    {
                        // Same weight calculation as the sprint branch, but it drives the Walk
                        // clip from a base speed of 2, and Swim gets weight 0.
                        float blendSpeed = IsSwimming ? ((0.5f) + (Magnitude / MovemSpeed / MovemSpeed) + (IsSprinting ? 0.2f : 0)) : 0;
                        SwimSpeed += (blendSpeed - SwimSpeed) * Time.deltaTime * 5;

                        Animation.Blend("Idle", 1 - SwimSpeed);
                        Animation.Blend("Walk", SwimSpeed);
                        Animation.Blend("Swim", 0);
                        Animation["Walk"].speed = 2 + SwimSpeed / (3 + Scale * 5) + (IsSprinting ? 0.8f : 0);
                    }
                }
                updateTime = 0;
            }

            if (MediumDetail)
            {
                // While an active Action exists, OpenMouth is frozen (speed 0) and scrubbed to
                // MouthStrenght / 3 seconds, so the mouth opening follows MouthStrenght.
                bool chewing = (Action != null && Action.gameObject.activeSelf);
                Animation.Blend("OpenMouth", chewing ? 1 : 0);
                Animation["OpenMouth"].speed = chewing ? 0 : 1;
                if (chewing) Animation["OpenMouth"].time = MouthStrenght / 3f;
            }


        }

        protected override void Movement()
        {
            if (Dead) return;

            // Only the local player's leech, and only when not stunned, is steered here; the
            // ground ray below runs for every living leech.
            if (IsMyPlayer && !Stunned)
            {
                if (RigidControll)
                {
                    if (Mathf.Abs(Vector3.Dot(transform.forward, TargetRotation * Vector3.forward)) > 2f)
                    {
                        rigidbody.AddTorque(Vector3.Cross(transform.forward, TargetRotation * Vector3.forward) * 40, ForceMode.VelocityChange);

                    }
                    if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation * Vector3.up)) > 2f)
                    {
                        rigidbody.AddTorque(Vector3.Cross(transform.up, TargetRotation * Vector3.up) * 10, ForceMode.VelocityChange);

                    }
                }
                else
                {
                    // Group following is skipped while externally controlled.
                    if (Group != null && !IsContolledExternaly)
                    {
                        StayWithGroup();
                    }

                    // Levels the roll: z is rotated toward 0 by up to 0.85 degrees per call, or
                    // 0.1 when externally controlled.
                    var euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.Euler(new Vector3(euler.x, euler.y, 0)), IsContolledExternaly ? 0.1f : 0.85f);

                    // Removes 10% of the sideways and vertical local velocity and adds 10% of
                    // their combined size forward. For example, local velocity (2, -1, 3) gives a
                    // change of (-0.2, 0.1, 0.3).
                    var localVelocity = transform.InverseTransformDirection(this.rigidbody.velocity);
                    rigidbody.AddRelativeForce(new Vector3(-localVelocity.x, -localVelocity.y, Mathf.Abs(localVelocity.y) + Mathf.Abs(localVelocity.x)) * 0.1f, ForceMode.VelocityChange);
                }
            }

            RaycastHit hit;
            // The ray follows the leech's own down axis rather than world down, so it finds walls
            // and ceilings it is clinging to.
            _grounded = Physics.Raycast(Position, this.transform.up * -1, out hit, Scale * 0.5f, layerMask);

            if (_grounded)
            {
                

                if (IsSwimming)
                {
                    // The net push is 0.4 * CurrentSpeed along GoVector in local space each call.
                    float speed = 0.8f * CurrentSpeed;
                    rigidbody.AddRelativeForce(GoVector * speed / 2f, ForceMode.VelocityChange);


                    // A lunge costs 0.6 Energy and clears IsSprinting, so one sprint request gives
                    // one jump of (up + GoVector) * 7.5 in local space.
                    if (IsSprinting && Energy > 0.6f)
                    {
                        Energy -= 0.6f;
                        IsSprinting = false;
                        rigidbody.AddRelativeForce((Vector3.up + GoVector) * 7.5f, ForceMode.VelocityChange);
                    }
                }
            }
            else if (Physics.Raycast(Position, this.transform.up * -1, out hit, Scale * 1.5f, layerMask))
            {
                // When a surface is between 0.5 and 1.5 Scale away, this pulls the leech onto it
                // along the negated surface normal.
                rigidbody.AddForce(-hit.normal, ForceMode.VelocityChange);
            }
            else
            {

                // With no surface in reach, the raw quaternion x component (not an Euler angle) is
                // negated unless externally controlled, and downward acceleration is added.
                var rot = TargetRotation;
                if (!IsContolledExternaly)
                    rot.x *= -1;
                TargetRotation = rot;
                rigidbody.AddForce(Vector3.down * 3f, ForceMode.Acceleration);
                
            }



            // Base movement runs after the leech-specific forces.
            base.Movement();
        }

        protected virtual void StayWithGroup()
        {
            // Within Group.Density of the center nothing changes. Outside it, the leech turns up
            // to 3 degrees per call toward Center + Direction, swims, and copies the leader's
            // sprint state.
            if (Vector3.Distance(Position, Group.Center) > Group.Density)
            {
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation((Group.Center + Group.Direction) - Position, transform.up), 3f);

                IsSwimming = true;
                IsSprinting = Group.Leader.IsSprinting;
            }
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            // The odds scale with Activity: start swimming forward, then retarget the heading, and
            // occasionally stop swimming.
            if (Chance(15f * Activity))
            {
                IsSwimming = true;
                GoVector = Vector3.forward;

            }

            if (Chance(20f * Activity))
            {
                RaycastHit hit;
                // When a floor lies within 0.75 Scale straight below, the heading blends 10%
                // toward its reflection off that floor, turning the leech away from it.
                if (!IsContolledExternaly && Physics.Raycast(Position, Vector3.down, out hit, Scale * 0.75f, layerMask))
                {
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.LookRotation(Vector3.Reflect(TargetRotation * Vector3.forward, hit.normal)), 0.1f);

                }

                var euler = TargetRotation.eulerAngles;
                // Pitch and yaw are each jittered by up to ±25 degrees, then blended halfway in.
                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler.x + UnityEngine.Random.Range(-25f, 25f), euler.y + UnityEngine.Random.Range(-25f, 25f), euler.z)), 0.5f);
            }
            if (IsSwimming && Chance(10))
            {
                IsSwimming = false;
            }


        }

        protected override void DodgeObtacle()
        {
            if (Chance(10f))
            {
                RaycastHit hit;
                // The probe direction is a random mix between Forward and down. Its length is 1.5
                // Scale + 1 + Magnitude, for example 7 with Scale 2 and Magnitude 3.
                var ray = new Ray(Position, Vector3.LerpUnclamped(Forward, -transform.up, Random.Range(0, 1f)));
                if (Physics.Raycast(ray, out hit, 1.5f * Scale + 1f + Magnitude, layerMask))
                {

                    var normal = hit.normal;
                    // Two 2-degree turns toward facing along the hit normal, first with up and
                    // then with down as the up hint.
                    TargetRotation = Quaternion.RotateTowards(
                            TargetRotation,
                            Quaternion.LookRotation(normal, Vector3.up),
                            2f);
                    TargetRotation = Quaternion.RotateTowards(
                        TargetRotation,
                        Quaternion.LookRotation(normal, Vector3.down),
                        2f);
                }
            }

        }

        protected override void ApplyGravity()
        {
            // Extra pull applies whenever the leech is above water level, and also when it is off
            // the surface unless it is sprinting with at least 0.05 Energy.
            if (
                (!_grounded && (!IsSprinting || Energy < 0.05f)) || 
                IsAboveWaterLevel
                )
            {
                rigidbody.AddForce(Vector3.down * 3f, ForceMode.Acceleration);

            }
        }

        protected override void EatTarget()
        {
            if (Group != null)
            {

                // A target more than 15 units from the group center is dropped, so members stay
                // near their group.
                var distance = Vector3.Distance(TargetToEat.Position, Group.Center);
                if (distance > 15f)
                {
                    TargetToEat = null;
                    return;
                }
            }



            // A predator over 1.5 times this size within 1 unit makes the leech back away while
            // facing it, sometimes striking and sometimes jittering the heading by up to 90
            // degrees.
            if (TargetToEat is SpecialFishes.Predator && TargetToEat.Scale > Scale * 1.5d && Vector3.Distance(TargetToEat.Position, Position) < 1f)
            {
                GoVector = Vector3.back;
                IsSwimming = true;

                if (Chance(25)) Cast(DamageAction, Chance(50));
                IsSprinting = true;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEat.Position - Position, transform.up), 3f);
                if (Chance(15 + (10f * Skill) * Activity))
                {
                    var euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler.x + UnityEngine.Random.Range(-90f, 90f), euler.y + UnityEngine.Random.Range(-90f, 90f), euler.z)), 0.5f);
                }
            }
            else
            {
                GoVector = Vector3.forward;

                if (TargetToEat != null)
                {
                    // On Easy, each call has a small chance to give up the target.
                    if (UI.Settings.Gameplay.Instance.Difficulty == UI.Settings.Gameplay.Difficult.Easy && Chance(3))
                    { //пусть теперь поймет, что не съесть что можно ;)
                        TargetToEat = null;
                        return;
                    }
                    var dir = TargetToEat.Position - Position;
                    float distance = dir.magnitude;
                    RaycastHit hit;

                    // Line of sight is only checked sometimes: if a layerMask hit lies before the
                    // target, the target is dropped.
                    if (Chance(10) && Physics.Raycast(Position, dir.normalized, out hit, distance, layerMask))
                    {
                        TargetToEat = null;
                        return;
                    }
                    if (Chance(33 * Skill)) TargetRotation = Quaternion.LookRotation(dir, Vector3.up);
                    float mouthOpenAngle = 35;
                    float angle = Vector3.Angle(Forward, TargetToEat.Position - Position);
                    // Outside the 35-degree mouth cone, ConsumeAction is chosen when the target is
                    // under Scale * EAT_SCALE * EatModifier, and DamageAction otherwise; the
                    // chosen one gets true and the other false.
                    if (angle > mouthOpenAngle)
                    {
                        if (Chance(5))
                        {
                            IsSwimming = !IsSwimming;
                        }

                        if (TargetToEat.Scale < Scale * EAT_SCALE * EatModifier)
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
                        // The leech sprints when far (beyond 2 Scale) with Energy above 90, or
                        // when the target is steeply above (normalized y above 0.5, about 30
                        // degrees). Below 20 Energy it stops sprinting; between these cases the
                        // sprint state is kept.
                        if ((distance > 2 * Scale && Energy > 90) || dir.normalized.y > 0.5f)
                        {
                            IsSwimming = true;
                            IsSprinting = true;

                        }
                        else if (Energy < 20)
                        {
                            IsSwimming = true;
                            IsSprinting = false;
                        }

                        if (distance <= 5 * Scale)
                        {
                            IsSwimming = true;
                            // A new bite starts only when no Action is running. If the target is
                            // already inside _eater, both actions are passed false.
                            if (Action == null && Chance(10))
                            {
                                if (TargetToEat.Scale < Scale * EAT_SCALE * EatModifier)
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
                            else if (_eater.thingsIn.Contains(TargetToEat))
                            {
                                Cast(DamageAction, false);
                                Cast(ConsumeAction, false);

                            }


                        }

                        // Each call has a small chance to give up and reset both actions.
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
                    // With no target, the leech stops damaging and wanders.
                    Cast(DamageAction, false);
                    RandomMovement(1);
                }
            }

        }

        protected override void Escape()
        {
            // A threat under 1.5 times this size is handled by backing away while facing it, as in
            // the predator case of EatTarget; larger threats go to the base escape with a forward
            // GoVector.
            if (TargetToEscape.Scale < Scale * 1.5d)
            {
                GoVector = Vector3.back;
                IsSwimming = true;

                if (Chance(25)) Cast(DamageAction, Chance(50));
                IsSprinting = true;
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(TargetToEscape.Position - Position, transform.up), 3f);
                if (Chance(15 + (10f * Skill) * Activity))
                {
                    var euler = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(euler.x + UnityEngine.Random.Range(-90f, 90f), euler.y + UnityEngine.Random.Range(-90f, 90f), euler.z)), 0.5f);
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

            base.FindTargetToEat();
            // Fallback when the base finds nothing: the first LivingEntity in View.thingsIn under
            // 1.5 times this size that is not a Lobster. List order decides ties, and the target
            // stays null if View is null.
            if (TargetToEat == null && View != null)
            {
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    var thing = View.thingsIn[i];
                    if (thing is LivingEntity && thing.Scale < Scale * 1.5f && !(thing is Lobster))
                    {
                        TargetToEat = thing;
                        return;
                    }
                }
            }
        }
    }
}
