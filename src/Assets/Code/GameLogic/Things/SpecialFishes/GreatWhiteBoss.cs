/*
 * Defines a boss shark that reports IsBoss as true and grants an achievement when it dies in one
 * scene. It replaces the inherited obstacle dodging, prey choice and encounter reaction. Start
 * adds the death handler, and a static flag set on application quit stops that handler from
 * granting anything afterward. Prey is picked from the vision list by size, death state or meat
 * value.
 */
using Assets.Code.Things.Foods;
using Assets.Code.UI;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class GreatWhiteBoss : Shark
    {
        public GreatWhiteBoss()
            : base()
        { }

        /// <summary>
        /// Actual is boss. If not regular shark.
        /// </summary>
        public override bool IsBoss
        {
            get
            {
                return true;
            }
        }

        protected override void Start()
        {
            base.Start();

            // The handler acts only in the scene named "Alpha map", and it calls Achieve only if
            // the achievement is not yet held.
            this.OnDeath += delegate ()
            {
                if (LoadingScreen.SceneName != "Alpha map")
                    return;

                if (GreatWhiteBoss.isShuttingDown)
                    return;

                if (!SteamStatsAndAchievements.IsAchieved(SteamStatsAndAchievements.Achievement.ACH_KING_OF_THE_OCEAN))
                {
                    SteamStatsAndAchievements.Achieve(SteamStatsAndAchievements.Achievement.ACH_KING_OF_THE_OCEAN);
                }
            };
        }

        /// <summary>
        /// Static, so a single quit sets it for every boss instance at once.
        /// </summary>
        static bool isShuttingDown;
        void OnApplicationQuit()
        {
            isShuttingDown = true;
        }

        protected override void DodgeObtacle()
        {
            RaycastHit hit;
            // Each offset axis is jittered from -1 to 1. The ray is cast on 70% of calls, on layer
            // mask 256, with a reach that grows with scale and speed, e.g. scale 2 and magnitude 3
            // gives 9.
            if (Random.Range(0f, 100f) < 70f && Physics.Raycast(new Ray(this.Position, this.Forward + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f))), out hit, (2.5f * Scale) + 1f + Magnitude, layerMask))
            {
                // Turning up to 10 degrees toward the hit normal, first with up and then with down
                // as the roll reference, steers the shark away from the surface ahead.
                Vector3 normal = hit.normal;
                this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, Quaternion.LookRotation(normal, Vector3.up), 10f);
                this.TargetRotation = Quaternion.RotateTowards(this.TargetRotation, Quaternion.LookRotation(normal, Vector3.down), 10f);
            }
        }

        protected override void FindTargetToEat()
        {
            if (View != null)
            {
                for (int i = 0; i < this.View.thingsIn.Count; i++)
                {
                    ActiveThing thing = this.View.thingsIn[i];

                    if (thing.GetType() == this.GetType())
                        continue;

                    // Live targets need a scale above 1.7 and dead ones above 0.9, while Meat
                    // needs BonusValue above 30. For example, a dead creature at scale 1.0 is
                    // hunted but a live one is not. Bosses of the same type were skipped just
                    // above.
                    if (((thing.Scale > 1.7f || (thing.Scale > 0.9 && thing.Dead)) && (thing as LivingEntity) != null) || ((thing as Meat) != null && (thing as Meat).BonusValue > 30))
                        StartHunting(thing);
                }
            }
        }

        /// <summary>
        /// Empty, so encounters trigger nothing, not even the inherited reaction.
        /// </summary>
        public override void Confront(ActiveThing other)
        {

        }

        protected override void RandomMovement(float ACTION = 1)
        {
            base.RandomMovement(ACTION);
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
