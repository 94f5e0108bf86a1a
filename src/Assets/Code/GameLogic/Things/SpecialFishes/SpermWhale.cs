/*
 * Sperm whale: a boss predator that hunts only large creatures. Update sways its heading while
 * swimming, and FixedUpdate keeps AI whales swimming on the authoritative instance. Obstacle
 * dodging casts jittered rays and turns towards the surface normal. Sounds play attached to the
 * whale.
 */
using Assets.Code.Things.Foods;
using UnityEngine;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class SpermWhale : Predator
    {
        #region EAT

        protected override void Update()
        {
            base.Update();

            if (IsSwimming)
            {
                // Target yaw oscillates by cos(5t) × 200°, or 50° under external control, and is
                // blended in at Time.deltaTime per frame.
                Vector3 NowEulerAngles = TargetRotation.eulerAngles;
                if (!IsContolledExternaly)
                {
                    NowEulerAngles.y += Mathf.Cos(Time.time * 5) * 200f;
                }
                else
                {
                    NowEulerAngles.y += Mathf.Cos(Time.time * 5) * 50f;
                }

                TargetRotation = Quaternion.Lerp(TargetRotation, Quaternion.Euler(NowEulerAngles), Time.deltaTime);
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();

            // In networked play, only the instance with authority continues.
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!hasAuthority)
                {
                    return;
                }
            }

            // Non-player whales resume swimming when Chance(20) passes.
            if (Chance(20) && !IsMyPlayer)
            {
                IsSwimming = true;
            }
        }

        protected override void DodgeObtacle()
        {
            if (Random.Range(0f, 100f) < 70f)
            {
                // Casts in a 70% of calls along the forward direction with a random jitter of -1 to
                // 1 per axis.
                if (Physics.Raycast(new Ray(Position, Forward + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))), out var hit, 2.5f * Scale + 1 + Magnitude, layerMask))
                {
                    // Ray length is 2.5 × Scale + 1 + Magnitude; Scale 2 with Magnitude 1 reaches
                    // 7 units. The heading turns up to 10° towards the normal twice, once with up
                    // and once with down as the up vector.
                    Vector3 normal = hit.normal;
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.up), 10);
                    TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(normal, Vector3.down), 10);
                }
            }
        }

        /// <summary>
        /// Does not call base. It assigns TargetToEat directly and keeps the last living thing in
        /// View larger than 1.7. If none qualifies, the previous target stays.
        /// </summary>
        protected override void FindTargetToEat()
        {
            if (View != null)
            {
                for (int i = 0; i < View.thingsIn.Count; i++)
                {
                    if (View.thingsIn[i].Scale > 1.7f && View.thingsIn[i] is LivingEntity)
                    {
                        TargetToEat = View.thingsIn[i];
                    }
                }
            }
        }

        public override void Confront(ActiveThing other)
        {
            // Only orcas or things larger than 1.7 are hunted; anything else is ignored, without
            // base.Confront.
            if (other is Orca || other.Scale > 1.7f)
            {
                StartHunting(other);
            }
        }

        #endregion EAT

        /// <summary>
        /// Being a boss makes Predator's CanEatThisTing reject this whale as prey, and
        /// HelpFriendsPls ignore its attacks.
        /// </summary>
        public override bool IsBoss
        {
            get
            {
                return true;
            }
        }

        protected override void DoRandomSound()
        {
            // No random sounds for the player's own whale.
            if (IsMyPlayer)
            {
                return;
            }

            if (RandomSound.Count > 0)
            {
                string clip = RandomSound[Random.Range(0, RandomSound.Count)].name;

                var sound = Assets.Code.GameLogic.Audio.Audiomanager.Instance.PlaySoundEffect(clip, Position, Random.Range(0.5f, 1f), false);

                sound.Pitch = Random.Range(0.75f, 1f);
                // Audible range grows with size: scale 2 gives 25 units. Volume adds half the
                // Anger value.
                sound.maxDistance = 5 + 10 * Scale;
                sound.volume = Random.Range(0.5f, 1f) + Anger * 0.5f;

                // Parenting at a zero local offset makes the sound follow the whale.
                sound.transform.parent = transform;
                sound.transform.localPosition = Vector3.zero;
            }
        }
    }
}
