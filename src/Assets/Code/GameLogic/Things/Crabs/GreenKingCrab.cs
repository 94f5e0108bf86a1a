/*
 * Boss of the green crabs, which pulls every GreenCrab it confronts out of any other group into
 * its own and can take a KingScepter into its left arm. Like EvilKingCrab's, its rally has no
 * distance limit. GiveScepter is reached through KingScepter.TakeDamage. It starts a coroutine
 * that strips the scepter's physics and pins it to leftArm, and unlocks an achievement the first
 * time.
 */
using System.Collections;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.Things;
using UnityEngine;
using UnityEngine.Networking;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class GreenKingCrab : GreenCrab
    {
        public Transform leftArm;

        /// <summary>
        /// Crab's DealDamage already runs this class's HelpFriendsPls, so the rally runs twice per
        /// hit; TakeDamage does the same.
        /// </summary>
        public override void DealDamage(ActiveThing thing, float damage, DamageType type)
        {
            base.DealDamage(thing, damage, type);

            HelpFriendsPls(thing);
        }

        public override void TakeDamage(float damage, LivingEntity Attacker, DamageType type)
        {
            base.TakeDamage(damage, Attacker, type);

            HelpFriendsPls(Attacker);
        }

        /// <summary>
        /// Every eligible member, wherever it is, turns on the attacker, and boss attackers are
        /// skipped.
        /// </summary>
        protected override void HelpFriendsPls(ActiveThing Attacker)
        {
            if (Group != null)
            {
                if (Attacker is LivingEntity && (Attacker as LivingEntity).IsBoss) return;
                foreach (LivingEntity friend in Group.LivingEntityes)
                {
                    if (friend == null ||
                        (friend.state == State.Killing && !(friend.TargetToEat is Food)) || friend.IsContolledExternaly) continue;
                    friend.state = State.Killing;
                    friend.TargetToEat = Attacker;
                }
            }
        }

        public override void Confront(ActiveThing other)
        {
            base.Confront(other);
            if (other is GreenCrab)
            {
                GreenCrab greenCrab = other as GreenCrab;

                // A green crab in another group is taken out of it first, so the next check treats
                // it as ungrouped.
                if (greenCrab.Group != Group && greenCrab.Group != null)
                {
                    greenCrab.Group.RemoveLivingEntity(greenCrab);
                }

                if (greenCrab.Group == null)
                {
                    if (Group == null)
                    {
                        LivingEntityGroup.CreateGroup(greenCrab, this);
                        Group.PermanentLeader = true;
                        // A new group starts with density intensity 0.75. Each later addition sets
                        // Density to 0.1 per member, so 6 members give 0.6.
                        Group.DensityIntensity = 0.75f;
                        Group.Leader = this;
                    }
                    else
                    {
                        Group.AddLivingEntity(greenCrab);
                        Group.Density = Group.LivingEntityes.Count * 0.1f;
                    }
                }
            }
        }

        public void GiveScepter(KingScepter kingScepter)
        {
            StartCoroutine(scepterMovement(kingScepter));
            if (!SteamStatsAndAchievements.IsAchieved(SteamStatsAndAchievements.Achievement.ACH_CONQUEROR_CRAB2))
            {
                SteamStatsAndAchievements.Achieve(SteamStatsAndAchievements.Achievement.ACH_CONQUEROR_CRAB2);
            }
        }

        IEnumerator scepterMovement(KingScepter kingScepter)
        {
            // Destroy removes the Rigidbody at the end of the frame. The scepter is then disabled,
            // its collider turned off, and it is fixed under leftArm at a set local scale,
            // rotation and position.
            Destroy(kingScepter.gameObject.GetComponent<Rigidbody>());
            kingScepter.enabled = false;
            kingScepter.GetComponent<Collider>().enabled = false;
            kingScepter.transform.parent = leftArm;
            kingScepter.transform.localScale = Vector3.one * 3.188416f;
            kingScepter.transform.localEulerAngles = new Vector3(344.62f, 0, 123);
            kingScepter.transform.localPosition = new Vector3(-0.77f, -0.44f, 0.5f);

            // The same pose is re-applied five more times, each after end of frame and the next
            // fixed step, overwriting anything that moved the scepter meanwhile.
            for (int i = 0; i < 5; i++)
            {
                yield return new WaitForEndOfFrame();
                yield return new WaitForFixedUpdate();
                kingScepter.enabled = false;
                kingScepter.GetComponent<Collider>().enabled = false;
                kingScepter.transform.parent = leftArm;
                kingScepter.transform.localScale = Vector3.one * 3.188416f;
                kingScepter.transform.localEulerAngles = new Vector3(344.62f, 0, 123);
                kingScepter.transform.localPosition = new Vector3(-0.77f, -0.44f, 0.5f);
            }
        }
        
#region Unity calls
        void UNetVersion()
        {
            // 0 bytes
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
