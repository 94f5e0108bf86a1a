/*
 * The eel treats the first spot closed in on both sides, and above or below, as Home. While hidden
 * it rests there in a stored pose. Hunts end when prey is more than 10 units from Home, and the
 * eel is never scared while invisible. Wandering in SeekingFood or Idle is replaced by
 * home-keeping, while other states use the base movement.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    /// <summary>
    /// Lives in one place and keeps returning to it; when hidden it turns by 180 into its den.
    /// </summary>
    public class MorayEel : Predator
    {
        /// <summary>
        /// If a collision is happened and we're still at the favorite place (game started)
        /// </summary>
        bool FoundFavorite;
        /// <summary>
        /// The body rotation at the moment Home was found, with 180 added to pitch and roll set to
        /// 180. It is the pose held while invisible.
        /// </summary>
        Quaternion FavoriteRotation;

        public MorayEel()
            : base()
        {
        }

        public override bool ShouldGetScared(LivingEntity other)
        {
            // While invisible the base scare check is never consulted.
            if (this.Invisible)
                return false;

            return base.ShouldGetScared(other);
        }

        protected override void EatTarget()
        {
            base.EatTarget();

            if (TargetToEat != null)
            {
                // Only the target's distance from Home ends the hunt, not its distance from the
                // eel.
                float dist = Vector3.Distance(TargetToEat.Position, this.Home);

                if (dist > 10f)
                    this.StopHunting(TargetToEat);
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!hasAuthority)
                    return;
            }

            if (!FoundFavorite)
            {
                // Rays of length 1 must hit above or below and also on both left and right. The
                // check repeats each authoritative step until it passes.
                if (Physics.Raycast(Position, transform.up, 1, layerMask) || Physics.Raycast(Position, -transform.up, 1, layerMask))
                {
                    if (Physics.Raycast(Position, transform.right, 1, layerMask) && Physics.Raycast(Position, -transform.right, 1, layerMask))
                    {
                        this.FoundFavorite = true;
                        this.Home = transform.position;

                        Vector3 euler = transform.rotation.eulerAngles;
                        euler.x += 180;
                        euler.z = 180;

                        this.FavoriteRotation = Quaternion.Euler(euler);
                    }
                }
            }
        }

        protected override void RandomMovement(float ACTION = 1)
        {
            if (state == State.SeekingFood || state == State.Idle)
            {
                if (!FoundFavorite)
                {
                    // Without a home the eel wanders with pitch biased downward by -5 to 10 and
                    // keeps swimming, since FoundFavorite is false in this branch.
                    Vector3 rotVec = TargetRotation.eulerAngles;
                    TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(new Vector3(rotVec.x + UnityEngine.Random.Range(-5f, 10f), rotVec.y + UnityEngine.Random.Range(-30f, 30f), rotVec.z)), 0.5f);

                    this.IsSwimming = !FoundFavorite;
                }
                else
                {
                    float dist = Vector3.Distance(Position, Home);
                    if (!Invisible)
                    {
                        // The restart roll grows with distance, so the farther the eel is from
                        // Home, the likelier it swims on.
                        if (Chance(50)) //To save energy
                            this.IsSwimming = false;

                        if (Chance(1 + 50 * dist))
                            this.IsSwimming = true;

                        // The target is pulled halfway toward Home on each call.
                        TargetRotation = Quaternion.Lerp(this.TargetRotation, Quaternion.LookRotation(Home - Position), 0.5f);

                        // A chance of 0.02 in 100, about 1 call in 5000, clears the home so the
                        // search starts again.
                        if (Random.Range(0f, 100f) < 0.02f)
                            FoundFavorite = false;
                    }
                    else
                    {
                        // While invisible the eel stops swimming and eases toward FavoriteRotation
                        // instead of Home.
                        IsSwimming = false;
                        TargetRotation = Quaternion.Lerp(this.TargetRotation, FavoriteRotation, 0.5f);
                    }
                }
            }
            else
                base.RandomMovement(ACTION);
        }

        protected override void RotateToTargetFree()
        {
            // Five base calls apply the inherited turn step five times per call.
            base.RotateToTargetFree();
            base.RotateToTargetFree();
            base.RotateToTargetFree();
            base.RotateToTargetFree();
            base.RotateToTargetFree();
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
