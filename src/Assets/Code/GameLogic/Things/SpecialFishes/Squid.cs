/*
 * Predator that swims mostly backward and seizes prey with tentacles driven by FABRIK IK solvers.
 * AttemptToTentacleGrab attaches the squid to a victim through ActionUtils.CreateTentacleJoint,
 * which also fills RandomVectors with grip offsets. While that joint has a connected body, Update
 * aims each IK at its offset on the victim, fades the tentacle weights in or out, and every 0.75
 * seconds pulls the victim in and damages BittenInto. EatTarget steers by the angle to the target
 * and switches between DamageAction and ConsumeAction depending on whether the target can be
 * swallowed.
 */
using System;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.GameLogic.Things.Foods;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things;
using Assets.Code.Things.SpecialFishes;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Squid : Predator
    {
        [NotNull]
        public Transform MidTentacleTargetL;
        [NotNull]
        public Transform MidTentacleTargetR;
        [NotNull]
        public Transform LowTentacleTargetL;
        [NotNull]
        public Transform LowTentacleTargetR;
        [NotNull]
        public Transform TopTentacleTarget;
        [NotNull]
        public Transform TopTentacleTargetL;
        [NotNull]
        public Transform TopTentacleTargetR;
        [NotNull]
        public Transform MouthTransform;

        /// <summary>
        /// One FABRIK solver per tentacle. Update pairs IKs[i] with RandomVectors[i], so this array
        /// must have no more entries than RandomVectors holds.
        /// </summary>
        [NotNull]
        public RootMotion.FinalIK.FABRIK[] IKs;

        /// <summary>
        /// Seconds until the next grip damage tick. It counts down only while a body is attached
        /// and is reset to 0.75 after each tick.
        /// </summary>
        private float DmgDelay;
        /// <summary>
        /// Grip points in the grabbed body's local space, one per tentacle. CreateTentacleJoint
        /// refills them by ref, and Update turns them into world targets with TransformPoint.
        /// </summary>
        public Vector3[] RandomVectors = new Vector3[7];

        protected override void Start()
        {
            base.Start();
            // Layer 1 lets the attack clips play over the idle and swim blends, at AttackSpeed/3,
            // so AttackSpeed 3 plays them at normal speed.
            Animation["TentacleAttack"].layer = 1;
            Animation["TentacleAttack"].speed = AttackSpeed/3f;
            Animation["TentacleAttack-Prepare"].layer = 1;
            Animation["TentacleAttack-Prepare"].speed = AttackSpeed/3f;

            // The mixing transforms limit both attack clips to the tentacle IK hierarchies,
            // leaving the body free for swim animation.
            for (int i = 0; i < IKs.Length; i++)
            {
                Animation["TentacleAttack"].AddMixingTransform(IKs[i].transform);
                Animation["TentacleAttack-Prepare"].AddMixingTransform(IKs[i].transform);
            }
        }

        protected override void RandomMovement(float ACTION = 1f)
        {
            base.RandomMovement(ACTION);
            // The swim flag is re-rolled with Chance(70) on every random move.
            IsSwimming = Chance(70);
            // Above a depth of -30, the heading tips by a random pitch of 0 to -90 degrees and a
            // yaw of ±30. That is blended toward facing Home by 0.3 - RoamStrenght (0.2 when it is
            // 0.1, nothing once it reaches 0.3). The result is then applied at half strength. The
            // Vector3.forward term keeps LookRotation from receiving a zero vector when the squid
            // sits at Home.
            if (Position.y > -30)
            {
                Vector3 euler = TargetRotation.eulerAngles;
                TargetRotation = Quaternion.Lerp(TargetRotation,
                    Quaternion.Lerp(
                        Quaternion.Euler(new Vector3(euler.x + Random.Range(0f, -90f), euler.y + Random.Range(-30f, 30f),
                            euler.z)), Quaternion.LookRotation(Home - Position + Vector3.forward), 0.3f - RoamStrenght),
                    0.5f);
            }

            if (Chance(3))
            {
                // Integer Random.Range(0, 100) yields 0 to 99, so 91 of 100 rolls choose backward
                // travel.
                if (Random.Range(0, 100) <= 90) GoVector = -Vector3.forward;
                else
                    GoVector = Vector3.forward;
            }
        }

        protected override void OnAttemptToSwim()
        {
            if (IsSwimming && !IsAboveWaterLevel)
            {
                // Sprinting multiplies thrust by 3*(0.33+Energy)*clamped scale. For example,
                // Energy 0.5 with _scale 2 (clamped to 1.3) gives about 3.24 times.
                float forwardMagnitude = DragBoost*GlobalFishSpeed*CurrentSpeed*
                                         (IsSprinting
                                             ? 3*(0.33f + Energy)*Mathf.Clamp(_scale, 0.7f, 1.3f)
                                             : 1f)*TotalSpeedModfier;

                // A sprint costs Energy equal to the thrust just computed.
                if (IsSprinting) Energy -= forwardMagnitude;

                // Forward travel gets only two thirds of the thrust, so backward stays the faster
                // direction.
                if (GoVector.z > 0.1) forwardMagnitude *= 0.66f;

                // Applied as a local-space velocity change along GoVector, scaled by the fixed
                // step and reduced by Slow (Slow 1 cancels it).
                rigidbody.AddRelativeForce(GoVector*forwardMagnitude*FixedDeltaTime()*500*(1 - Slow),
                    ForceMode.VelocityChange);
            }
        }

        protected override void RedirectVelocity()
        {
            // Each step keeps 1 - 1.5*dt of the old velocity and adds 1.5*dt of the current speed
            // along the body axis signed by GoVector.z. That is about 3% per step at a 0.02 s
            // step.
            rigidbody.velocity = rigidbody.velocity*(1 - FixedDeltaTime()*1.5f) +
                                 FixedDeltaTime()*1.5f*
                                 (GoVector.z*transform.forward)*rigidbody.velocity.magnitude;
        }

        protected override void DodgeObtacle()
        {
            // The base odds and turn step for the obstacle check both rise in the Eating state.
            float chance = 10f;
            float rotateSpeed = 30f;

            if (state == State.Eating)
            {
                chance += 10;
                rotateSpeed += 25;
            }

            // The ray follows the travel direction (Forward times GoVector.z) and reaches
            // 1.5*Scale + 1 + Magnitude, e.g. 7 units at Scale 2 and speed 3.
            RaycastHit hit;

            //Check forward
            if (Chance(chance) &&
                Physics.Raycast(new Ray(Position, Forward*GoVector.z), out hit, 1.5f*Scale + 1f + Magnitude, layerMask))
            {
                Vector3 hitNormal = hit.normal;

                // Turns up to rotateSpeed degrees toward the hit normal, done twice with opposite
                // up vectors, so one hit can turn up to twice that. Scaling the normal by
                // GoVector.z points the leading end away from the surface when reversing.
                TargetRotation = Quaternion.RotateTowards(TargetRotation,
                    Quaternion.LookRotation(hitNormal*GoVector.z, Vector3.up), rotateSpeed);
                TargetRotation = Quaternion.RotateTowards(TargetRotation,
                    Quaternion.LookRotation(hitNormal*GoVector.z, Vector3.down), rotateSpeed);
            }
        }


        protected override void Update()
        {
            base.Update();

            if (_joint != null && _joint.connectedBody != null)
            {
                // Direction from the victim to the squid, used for the pull impulse.
                Vector3 dir = transform.position - _joint.connectedBody.transform.position;
                DmgDelay -= Time.deltaTime;
                float dmg = 0;
                for (int i = 0; i < IKs.Length; i++)
                {
                    // Each target sits at this tentacle's grip offset on the victim, so the
                    // targets move with it.
                    IKs[i].solver.target.position = _joint.connectedBody.transform.TransformPoint(RandomVectors[i]);

                    // A tentacle counts as holding when its transform is within (2.5 -
                    // 0.2*i)*_scale of its IK position. At _scale 1 that is 2.5 for the first
                    // tentacle and 1.3 for the seventh.
                    bool grabbed = Vector3.Distance(IKs[i].transform.position, IKs[i].GetIKSolver().GetIKPosition()) <
                                   (2.5f - i*0.2f)*_scale;

                    if (grabbed)
                    {
                        // Holding tentacles ease their weight toward 0.9 at a rate of deltaTime.
                        IKs[i].GetIKSolver()
                            .SetIKPositionWeight(Mathf.Lerp(IKs[i].GetIKSolver().GetIKPositionWeight(), 0.9f,
                                Time.deltaTime));
                        if (DmgDelay < 0)
                        {
                            // Each holding tentacle adds a seventh of the full damage, so seven
                            // holding tentacles deal one CalculateDamage(_scale) per tick.
                            dmg += CalculateDamage(_scale)/7f;
                        }
                    }
                    else
                    {
                        IKs[i].GetIKSolver().SetIKPositionWeight(Mathf.Lerp(IKs[i].GetIKSolver().GetIKPositionWeight(),
                            0f, Time.deltaTime));
                    }
                    // Solvers whose weight has faded to 0.01 or below are switched off.
                    IKs[i].enabled = IKs[i].GetIKSolver().GetIKPositionWeight() > 0.01f;
                }


                if (DmgDelay < 0)
                {
                    // On each 0.75-second tick, an impulse of 15*Scale pulls the victim toward the
                    // squid and the summed damage goes to BittenInto.
                    DmgDelay = 0.75f;
                    _joint.connectedBody.AddForce(dir.normalized*15f*Scale, ForceMode.Impulse);
                    DealDamage(BittenInto, dmg, DamageType.Normal);
                }
            }
            else
            {
                // With no held body, every tentacle fades out and its solver turns off.
                for (int i = 0; i < IKs.Length; i++)
                {
                    IKs[i].GetIKSolver()
                        .SetIKPositionWeight(Mathf.Lerp(IKs[i].GetIKSolver().GetIKPositionWeight(), 0f, Time.deltaTime));
                    IKs[i].enabled = IKs[i].GetIKSolver().GetIKPositionWeight() > 0.01f;
                }
            }
        }

        /// <summary>
        ///     Updates fish rotation.
        /// </summary>
        protected override void UpdateSwimAnim()
        {
            //Swim speed
            float targetSpeed = IsSwimming ? 0.25f + Magnitude/MovemSpeed/MovemSpeed + (IsSprinting ? 0.5f : 0f) : 0;

            // The target swim speed is 0.25 + Magnitude/MovemSpeed², plus 0.5 when sprinting, or 0
            // when not swimming. With Magnitude 2 and MovemSpeed 2 it is 0.75. SwimSpeed closes
            // the gap at five times deltaTime per frame.
            SwimSpeed += (targetSpeed - SwimSpeed)*Time.deltaTime*5;

            // Idle takes whatever weight the swim clips leave.
            Animation.Blend("Idle", 1 - SwimSpeed);
            // Only one swim clip gets weight; a GoVector.z of 0 counts as backward.
            if (GoVector.z > 0f)
            {
                Animation.Blend("SwimForward", SwimSpeed);
                Animation.Blend("SwimBackward", 0f);
            }
            else
            {
                Animation.Blend("SwimForward", 0f);
                Animation.Blend("SwimBackward", SwimSpeed);
            }

            // Clip speed is (1 + SwimSpeed, plus 2 when sprinting) / (1 + Scale/3), times
            // SwimAnimSpeedModifier. For example, SwimSpeed 0.5 at Scale 3 gives 0.75.
            Animation["SwimForward"].speed = (1 + SwimSpeed + (IsSprinting ? 2 : 0))/(1 + Scale/3f)*
                                             SwimAnimSpeedModifier;
            Animation["SwimBackward"].speed = Animation["SwimForward"].speed;
        }

        protected override void TorqueRigid()
        {
            // The target slides toward the current rotation at four times the step, so a target
            // that is not refreshed stops producing torque.
            TargetRotation = Quaternion.Lerp(TargetRotation, transform.rotation, FixedDeltaTime()*4f);
            // Torque is applied only when the cosine between the forward axes exceeds 0.3 in
            // magnitude, i.e. within about 72.5 degrees of parallel or antiparallel.
            if (Mathf.Abs(Vector3.Dot(Forward, TargetRotation*Vector3.forward)) > 0.3f)
                rigidbody.AddTorque(
                    Vector3.Cross(transform.forward, TargetRotation*Vector3.forward)*2f*DragBoost,
                    ForceMode.VelocityChange);
            // The same correction is applied to the up axes.
            if (Mathf.Abs(Vector3.Dot(transform.up, TargetRotation*Vector3.up)) > 0.3f)
                rigidbody.AddTorque(
                    Vector3.Cross(transform.up, TargetRotation*Vector3.up)*2f*DragBoost,
                    ForceMode.VelocityChange);
        }

        protected override void EatTarget()
        {
            // Without a target, the squid drops DamageAction and roams.
            if (TargetToEat != null)
            {
                // Sprinting is switched on or off at random while hunting.
                if (Chance(5))
                    IsSprinting = true;
                if (Chance(5))
                    IsSprinting = false;
                //Distance between me and food
                Vector3 dir = TargetToEat.Position - Position;
                float distance = dir.magnitude;

                // If the target is already held by the tentacles, the squid swims backward and
                // skips the rest.
                if (BittenInto == TargetToEat)
                {
                    GoVector = -Vector3.forward;
                    IsSwimming = true;
                    return;
                }

                Food food = TargetToEat as Food;
                //Check if something blocks the way to food
                RaycastHit hit;
                // On a Chance(10) roll, a line-of-sight ray is cast; anything on layerMask between
                // the squid and the target ends the hunt.
                if (Chance(10) && Physics.Raycast(new Ray(Position, dir.normalized), out hit, distance, layerMask))
                {
                    StopHunting(TargetToEat);
                    return;
                }
                // Food is always faced; other targets are faced only on a Chance(Skill*33) roll.
                if (TargetToEat is Food)
                {
                    TargetRotation = Quaternion.LookRotation(dir, Vector3.up);
                }
                if (Chance(Skill*33))
                {
                    TargetRotation = Quaternion.LookRotation(dir, Vector3.up);
                }
                // Angle bands: beyond 70 degrees the squid turns toward the target, between 35 and
                // 70 it advances, and within 35 it closes in and strikes.
                float minAng = 35;
                float angle = Vector3.Angle(Forward, TargetToEat.Position - Position);

                if (angle > 180f)

                {
                    GoVector = Vector3.back;
                    IsSwimming = true;
                    TargetRotation = Quaternion.LookRotation(dir, Vector3.up);
                    if (TargetToEat.Scale < Scale*EAT_SCALE*EatModifier || TargetToEat is PassiveFloater ||
                        (food != null && (
                            Gameplay.Instance.GameMode != Gameplay.Mode.Survival
                                ? food.CanBeSuckedIn
                                : food.CanBeSuckedInSurvival)))
                    {
                        this.Cast(DamageAction, false);
                        Cast(ConsumeAction);
                    }
                    else
                    {
                        Cast(DamageAction);
                        Cast(ConsumeAction, false);
                    }
                }
                else if (angle > minAng*2)

                {
                    // Far off-axis: heading forward, swim flag cleared, facing the target.
                    GoVector = Vector3.forward;
                    IsSwimming = false;
                    TargetRotation = Quaternion.LookRotation(dir, Vector3.up);
                    // A target is swallowable when it is smaller than Scale*EAT_SCALE*EatModifier,
                    // is a PassiveFloater, or is food that can be sucked in for the current mode
                    // (Survival reads CanBeSuckedInSurvival). Swallowable targets get
                    // ConsumeAction instead of DamageAction; others get the reverse.
                    if (TargetToEat.Scale < Scale*EAT_SCALE*EatModifier || TargetToEat is PassiveFloater ||
                        (food != null && (
                            Gameplay.Instance.GameMode != Gameplay.Mode.Survival
                                ? food.CanBeSuckedIn
                                : food.CanBeSuckedInSurvival)))
                    {
                        this.Cast(DamageAction, false);
                        Cast(ConsumeAction);
                    }
                    else
                    {
                        Cast(DamageAction);
                        Cast(ConsumeAction, false);
                    }
                }
                else if (angle > minAng)

                {
                    // Mid angle: heading forward, swim flag flipped on a Chance(5) roll, with the
                    // same action choice as above.
                    GoVector = Vector3.forward;
                    if (Chance(5))
                    {
                        IsSwimming = !IsSwimming;
                    }

                    if (TargetToEat.Scale < Scale*EAT_SCALE*EatModifier || TargetToEat is PassiveFloater ||
                        (food != null && (
                            Gameplay.Instance.GameMode != Gameplay.Mode.Survival
                                ? food.CanBeSuckedIn
                                : food.CanBeSuckedInSurvival)))
                    {
                        this.Cast(DamageAction, false);
                        Cast(ConsumeAction);
                    }
                    else
                    {
                        Cast(DamageAction);
                        Cast(ConsumeAction, false);
                    }
                }
                else
                {
                    // Roughly aligned: the squid chases when it is farther than 2*Scale with
                    // Energy over 90, or whenever Energy is under 20.
                    if (distance > 2*Scale && Energy > 90)
                    {
                        IsSwimming = true;
                    }
                    else if (Energy < 20)
                    {
                        IsSwimming = true;
                    }
                    // Within 5*Scale, the squid keeps swimming. If no Action object is active, it
                    // strikes with odds scaled by AttackSpeed*Skill, then returns so the actions
                    // are not cleared below.
                    if (distance <= 5*Scale)
                    {
                        IsSwimming = true;
                        if (Action == null || !Action.gameObject.activeSelf)
                        {
                            if (Chance(10*AttackSpeed*Skill))
                            {
                                if (TargetToEat.Scale < Scale*EAT_SCALE*EatModifier || TargetToEat is PassiveFloater ||
                                    (food != null && (
                                        Gameplay.Instance.GameMode != Gameplay.Mode.Survival
                                            ? food.CanBeSuckedIn
                                            : food.CanBeSuckedInSurvival)))
                                {
                                    this.Cast(DamageAction, false);
                                    Cast(ConsumeAction);
                                }
                                else
                                {
                                    Cast(DamageAction);
                                    Cast(ConsumeAction, false);
                                }
                                return;
                            }
                        }
                        // Otherwise, both actions are cleared when the target is already in
                        // _eater.thingsIn or on a Chance(20) roll.
                        if (_eater.thingsIn.Contains(TargetToEat) || Chance(20))
                        {
                            //Don't eat other fish when inside squid
                            Cast(DamageAction, false);
                            Cast(ConsumeAction, false);
                        }
                    }
                }
            }
            else
            {
                Cast(DamageAction, false);
                RandomMovement();
            }
        }

        public void AttemptToTentacleGrab(ActiveThing thing, Vector3 velocity)
        {
            // A dead squid ignores the call, and PassiveFloater victims are never grabbed.
            if (this.Dead ||
                thing as PassiveFloater != null) return;
            if (thing != null)
            {
                float dmg = CalculateDamage(Scale);
                dmg *= CalculateDefence(thing.Skin, Mouth, this, thing, (thing.Position - _eater.transform.position).normalized);
                // Only one grab at a time: nothing happens while a joint exists.
                if (_joint == null)
                {
                    RigidControll = true;
                    // Half-turns toward the victim, then pulls it in with a force of the offset
                    // times Scale.
                    rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation,
                        Quaternion.LookRotation(thing.transform.position - transform.position, transform.up), 0.5f));

                    thing.rigidbody.AddForce((rigidbody.position - thing.rigidbody.position)*Scale, ForceMode.Force);

                    // BittenInto is what Update damages and what EatTarget backs away with. The
                    // joint helper also fills RandomVectors for Update.
                    BittenInto = thing;
                    //Connect with joint
                    ActionUtils.CreateTentacleJoint(this, thing, _eater, Bitten, out _joint, MediumDetail,
                        ref RandomVectors);
                }
            }
        }
    }
}
