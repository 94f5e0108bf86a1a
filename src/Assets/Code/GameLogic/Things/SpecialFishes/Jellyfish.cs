/*
 * Defines a creature that never picks food and wanders by random nudges to its target rotation in
 * FixedUpdate. In Movement it either aligns through torque under RigidControll or drifts along its
 * heading while keeping with its group. Confront builds groups of same-typed jellyfish of at most
 * 50 members, except in Survival mode.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    /// <summary>
    /// Has a group behavior.
    /// </summary>
    public class Jellyfish : LivingEntity
    {
        public Jellyfish()
            : base()
        {
        }

        protected override void FindTargetToEat()
        {
        }

        /// <summary>
        /// Rotates uppon external forces (controlled by user)
        /// </summary>
        protected virtual void RotateToTargetFree()
        {
            // Zeroing angular velocity first keeps leftover physics spin from adding to the
            // scripted turn.
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.MoveRotation(Quaternion.RotateTowards(rigidbody.rotation, TargetRotation, Time.deltaTime * 5f));
            rigidbody.MoveRotation(Quaternion.Lerp(rigidbody.rotation, TargetRotation, Time.deltaTime));
        }

        protected override void Update()
        {
            base.Update();

            // Free rotation applies only to the local player, and only while it is not stunned,
            // dead, bitten or under RigidControll.
            if (IsMyPlayer && !Stunned && !Dead && Bitten.Count == 0 && !RigidControll)
                RotateToTargetFree();
        }
        protected override void FixedUpdate()
        {
            // When Chance(10) passes, the target turns by 0 to 44 degrees toward a random
            // attitude. Pitch and roll land within -33 to 32 of zero, and yaw within -33 to 32 of
            // the current yaw.
            if (Chance(10))
            {
                Vector3 rotVect = this.TargetRotation.eulerAngles;
                TargetRotation = Quaternion.RotateTowards(this.TargetRotation, Quaternion.Euler(new Vector3(Random.Range(-33, 33), rotVect.y + Random.Range(-33, 33), Random.Range(-33, 33))), Random.Range(0, 45));
            }

            base.FixedUpdate();
        }

        protected override void Movement()
        {
            base.Movement();

            if (Dead)
                return;

            if (!Stunned && !IsAboveWaterLevel)
            {
                if (RigidControll)
                {
                    // The target drifts toward the actual rotation. Torque pulls forward and up
                    // toward it only while each pair's absolute dot product exceeds 0.3, meaning
                    // the axes are not near perpendicular.
                    this.TargetRotation = Quaternion.Lerp(TargetRotation, this.transform.rotation, FixedDeltaTime() * 2f);

                    if (Mathf.Abs(Vector3.Dot(Forward, this.TargetRotation * Vector3.forward)) > 0.3f)
                        rigidbody.AddTorque(Vector3.Cross(this.transform.forward, this.TargetRotation * Vector3.forward) * 5f, ForceMode.VelocityChange);

                    if (Mathf.Abs(Vector3.Dot(this.transform.up, this.TargetRotation * Vector3.up)) > 0.3f)
                        rigidbody.AddTorque(Vector3.Cross(this.transform.up, this.TargetRotation * Vector3.up) * 5f, ForceMode.VelocityChange);
                }
                else if (!RigidControll)
                {
                    if(Group != null && !IsContolledExternaly)
                        StayWithGroup();

                    // Speed is kept while 1.5 times the fixed step of it is redirected to forward.
                    // For example, a step of 0.02 redirects 3 percent per step.
                    rigidbody.velocity = rigidbody.velocity * (1f - FixedDeltaTime() * 1.5f) + FixedDeltaTime() * 1.5f * this.transform.forward * rigidbody.velocity.magnitude;
                }
            }

            if (IsSwimming && !IsAboveWaterLevel)
            {
                // Cruising costs 0.0043 times CurrentSpeed. Sprinting multiplies that by 3 times
                // (0.33 plus Energy) times the scale clamped to 0.7 to 1.3, so Energy 0.67 at
                // scale 1 gives a factor of 3. Only sprinting drains Energy, but the same value
                // drives the thrust below.
                float energyUsed = 0.0043f * CurrentSpeed * (!IsSprinting ? 1f : 3f * (0.33f + Energy) * Mathf.Clamp(_scale, 0.7f, 1.3f));

                if (IsSprinting)
                    Energy -= energyUsed;

                // Thrust scales by 1 minus Slow, so a Slow of 1 removes it.
                rigidbody.AddRelativeForce(GoVector * energyUsed * FixedDeltaTime() * 500f * (1f - Slow), ForceMode.VelocityChange);
            }
        }

        protected virtual void StayWithGroup()
        {
            // When Chance(20) passes, the jellyfish steers only if it is farther than
            // Group.Density from the center and nearer the rear point (center minus direction)
            // than the front point. It then turns up to (10 plus Activity) times 9 degrees toward
            // the front point and swims.
            if (Chance(20) && Vector3.Distance(Position, Group.Center) > Group.Density && Vector3.Distance(Position, Group.Center + Group.Direction) > Vector3.Distance(Position, Group.Center - Group.Direction))
            {
                TargetRotation = Quaternion.RotateTowards(this.TargetRotation, Quaternion.LookRotation((Group.Center + Group.Direction) - Position), (10 + Activity) * 9);
                this.IsSwimming = true;
            }
        }

        public override void Confront(ActiveThing other)
        {
            // Grouping requires MakeGroups, a non-Survival mode, a partner of exactly the same
            // type, and that this jellyfish has no group yet.
            if (this.MakeGroups && Assets.Code.GameLogic.UI.Settings.Gameplay.Instance.GameMode != Assets.Code.GameLogic.UI.Settings.Gameplay.Mode.Survival && other.GetType() == this.GetType() && this.Group == null)
            {
                Jellyfish jellyfish = other as Jellyfish;

                if (Group == null)
                {
                    // If both are ungrouped, the pair forms a new group. Otherwise this one joins
                    // the partner's group if it holds fewer than 50 members, so 49 accepts and 50
                    // refuses.
                    if (jellyfish.Group == null)
                        Assets.Code.GameLogic.Things.Group.LivingEntityGroup.CreateGroup(this, jellyfish);
                    else if(jellyfish.Group.LivingEntityes.Count < 50)
                        jellyfish.Group.AddLivingEntity(this);
                }
                else if (jellyfish.Group != null && jellyfish.Group.LivingEntityes.Count + Group.LivingEntityes.Count <= 50)
                    Assets.Code.GameLogic.Things.Group.LivingEntityGroup.MergeGroups(Group, jellyfish.Group);
            }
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
