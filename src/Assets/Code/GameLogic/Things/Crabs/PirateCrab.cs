/*
 * A pirate-themed crab that drinks rum for a temporary speed boost, collects coins that unlock a
 * hat and a sabre, and keeps the map stocked with rum and coins while it lives. FixedUpdate tops
 * up the pickups and occasionally changes the sword-hold pose, and AttackAnimation blends mouth,
 * swing and hold poses each frame. Start sets up animation layers and subscribes the coin handler,
 * which turns coin counts into the hat and the sword. Drinking parents a bottle to the left hand
 * and hands timing to the ReleaseRum coroutine, which raises PassiveValue; AddWalkForce then reads
 * that value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.GameLogic.Things.Actions;
using Assets.Code.Generic;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.Things.Extensions;
using Steamworks;
using UnityEngine;
using Random = UnityEngine.Random;
using Transform = UnityEngine.Transform;

namespace Assets.Code.GameLogic.Things.Crabs
{
    public class PirateCrab : Crab
    {
        /// <summary>
        /// Raised from the CoinsDeposited setter with the new total; Start subscribes the hat and
        /// sword unlock handler here.
        /// </summary>
        public Action<int> OnCoinDeposited;
        public Rum rumPrefab;
        public PirateCoin coinPrefab;

        /// <summary>
        /// Backed by a static field, so every PirateCrab instance reads and writes the same total.
        /// Each set shows a notification (only while a PlayerController exists), saves PlayerPrefs
        /// and then raises OnCoinDeposited with the new value.
        /// </summary>
        public int CoinsDeposited
        {
            get { return _coinsDeposited; }
            set
            {
                _coinsDeposited = value;

                if (PlayerController.Instance != null)
                {
                    NotifyDialogue.ShowNotify("Coins gathered: " + value + "x", 1.5f);
                }

                PlayerPrefs.Save();
                if (OnCoinDeposited != null)
                {
                    OnCoinDeposited(value);
                }
            }
        }

        /// <summary>
        /// Only a real change has effect: it shows or hides the Sabre object and switches
        /// DamageAction between Swing and Bite, so the same attack input deals damage through a
        /// swing or a bite.
        /// </summary>
        public bool HasSword
        {
            get { return _hasSword; }
            set
            {
                if (_hasSword != value)
                {
                    _hasSword = value;
                    Sabre.gameObject.SetActive(value);

                    DamageAction = value ? Actions.ThingAction.Type.Swing : Actions.ThingAction.Type.Bite;

                    Cast(Actions.ThingAction.Type.Claw, false);
                }
            }
        }

        public GameObject Sabre;
        public GameObject Hat;
        public Transform LeftHandHoldPoint;
        public List<Transform> Legs;
        private ActiveThing _currentDrink;
        private bool IsDrinking;
        private bool _hasSword;
        private bool _hasHarpoon;
        private int holdSwordId;
        static int _coinsDeposited;

        protected override void AddWalkForce()
        {
            // Rum raises PassiveValue, which speeds up walking. For example, CurrentSpeed 2 and
            // PassiveValue 0.3 give 0.8 * 2 * 1.3 = 2.08. LegTime advances by the full amount,
            // while the body is pushed along GoVector by half of it, 1.04.
            var force = 0.8f * CurrentSpeed * (1 + PassiveValue);
            LegTime += force;

            rigidbody.AddRelativeForce(GoVector * force / 2, ForceMode.Acceleration);
        }

        /// <summary>
        /// Applies a sabre hit to thing if the crab is alive and thing is not null. Damage scales
        /// with this crab's size and is reduced through CalculateDefence, using the direction from
        /// _eater to the target.
        /// </summary>
        public void AttemptToSwing(ActiveThing thing, Vector3 velocity)
        {
            if (Dead) return;
            
            if (thing != null)
            {
                float damage = CalculateDamage(Scale);
                damage *= CalculateDefence(thing.Skin, Mouth, this, thing, (thing.Position - _eater.transform.position).normalized);

                DealDamage(thing, damage, DamageType.Normal);

                // Knocks the target away from this crab, adding this crab's velocity. The factor
                // is 0.5 + Clamp01(Scale / thing.Scale), so it runs from 0.5 to 1.5. For example,
                // Scale 2 against 4 gives 1.0.
                thing.rigidbody.AddForceAtPosition(((thing.transform.position - transform.position).normalized + rigidbody.velocity) * 
                    (0.5f + Mathf.Clamp01(Scale / thing.Scale)), transform.position, ForceMode.Acceleration);
                
                // Recoil on this crab, applied at the target's position and scaled by their mass
                // ratio. A heavier target pushes back with up to 1.5 times the base factor.
                rigidbody.AddForceAtPosition(-(((thing.transform.position - transform.position).normalized + thing.rigidbody.velocity) * 
                                             (0.5f + Mathf.Clamp01(thing.rigidbody.mass / rigidbody.mass))), thing.transform.position, ForceMode.Acceleration);
            }
        }

        protected override void Start()
        {
            base.Start();
            // Layer order decides which clip overrides which: OpenMouth 1, Drink 2, SwordHold 3,
            // SwordSwing 5. Mixing transforms limit the sword and drink clips to the arm hierarchy
            // above the sabre and the hold point, so they play over walking. The false argument
            // adds only that single bone, not its children.
            Animation["Drink"].layer = 2;
            Animation["SwordHold0"].layer = 3;
            Animation["SwordHold0"].AddMixingTransform(Sabre.transform.parent.parent);

            Animation["SwordHold1"].layer = 3;
            Animation["SwordHold1"].AddMixingTransform(Sabre.transform.parent.parent);

            Animation["OpenMouth"].layer = 1;
            

            Animation["SwordSwing0"].layer = 5;
            Animation["SwordSwing0"].AddMixingTransform(Sabre.transform.parent.parent);
            Animation["SwordSwing0"].AddMixingTransform(Sabre.transform.parent.parent.parent, false);

            Animation["SwordSwing1"].layer = 5;
            Animation["SwordSwing1"].AddMixingTransform(Sabre.transform.parent.parent);
            Animation["SwordSwing1"].AddMixingTransform(Sabre.transform.parent.parent.parent, false);

            Animation["Drink"].AddMixingTransform(Sabre.transform.parent.parent);
            Animation["Drink"].AddMixingTransform(LeftHandHoldPoint.parent.parent);
            Animation["Drink"].AddMixingTransform(Sabre.transform.parent.parent.parent, false);

            // When the crab dies, every rum bottle and coin is removed through the static
            // delegates on those types.
            OnDeath += () =>
            {
                if (Rum.DestroyAllRum != null) Rum.DestroyAllRum();
                if (PirateCoin.DestroyAllCoins != null) PirateCoin.DestroyAllCoins();
            };

            // Thresholds are checked against the running total, so each later deposit past 5 or 10
            // sets the hat or sword again. The achievement is granted only if it is not already
            // held.
            OnCoinDeposited += (i) =>
            {
                if (i >= 5)
                {
                    Hat.gameObject.SetActive(true);

                    if (!SteamStatsAndAchievements.IsAchieved(SteamStatsAndAchievements.Achievement.ACH_PIRATE_HAT))
                    {
                        SteamStatsAndAchievements.Achieve(SteamStatsAndAchievements.Achievement.ACH_PIRATE_HAT);
                    }
                }
                if (i >= 10)
                {
                    HasSword = true;

                    if (!SteamStatsAndAchievements.IsAchieved(SteamStatsAndAchievements.Achievement.ACH_PIRATE_SABRE))
                    {
                        SteamStatsAndAchievements.Achieve(SteamStatsAndAchievements.Achievement.ACH_PIRATE_SABRE);
                    }
                }
            };

            // Restores unlocks from earlier sessions through the stored achievements, not through
            // the coin count.
            if (SteamStatsAndAchievements.IsAchieved(SteamStatsAndAchievements.Achievement.ACH_PIRATE_HAT)) Hat.gameObject.SetActive(true);
            if (SteamStatsAndAchievements.IsAchieved(SteamStatsAndAchievements.Achievement.ACH_PIRATE_SABRE)) HasSword = true;
        }

        protected override void AttackAnimation()
        {
            // While an action is active, its clip is held fully blended with speed 0 and scrubbed
            // to MouthStrenght / 2, so the pose follows the charge. When the action ends, the
            // weight blends back to 0 and the clip plays on at normal speed.
            bool actionActive = (Action != null && Action.gameObject.activeSelf);
            if (Action is Eat || Action is Bite)
            {

                Animation.Blend("OpenMouth", !actionActive ? 0 : 1);
                Animation["OpenMouth"].speed = actionActive ? 0 : 1;

                if (actionActive)
                {
                    Animation["OpenMouth"].time = MouthStrenght / 2;
                }
            }
            else if (Action is Swing)
            {
                // holdSwordId is 0 or 1 and picks between the two swing and hold clip variants.
                Animation.Blend("SwordSwing" + holdSwordId, !actionActive ? 0 : 1);
                Animation["SwordSwing" + holdSwordId].speed = actionActive ? 0 : 1;

                if (actionActive)
                {
                    Animation["SwordSwing" + holdSwordId].time = MouthStrenght / 2;
                }
            }

            // The hold pose is shown whenever either the sword or the harpoon flag is set.
            Animation.Blend("SwordHold" + holdSwordId, (_hasSword || _hasHarpoon) ? 1 : 0);

            // Pressing F1 toggles the sword through the HasSword setter.
            if (Input.GetKeyDown(KeyCode.F1))
            {
                HasSword = !HasSword;
            }
        }

        protected override void FixedUpdate()
        {
            base.FixedUpdate();
            // In a networked session, only the instance with authority spawns pickups and changes
            // the pose.
            if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer)
            {
                if (!hasAuthority)
                    return;
            }
            if (Map.Instance != null && !Dead)
            {
                // Spawns at most one bottle and one coin per physics step until the static counts
                // reach 150 and 50.
                if (Rum.amount < 150)
                {
                    FoodGenerator gen = Map.Instance.GetComponent<FoodGenerator>();
                    gen.SpawnLikeFood(rumPrefab.gameObject);
                }
                if (PirateCoin.amount < 50)
                {
                    FoodGenerator gen = Map.Instance.GetComponent<FoodGenerator>();
                    gen.SpawnLikeFood(coinPrefab.gameObject);
                }
            }
            // Random.Range with ints excludes the upper bound, so only 96 to 99 pass: a 4% chance
            // per step. The pose changes only when no action is running, so a swing never switches
            // variant halfway through.
            if(Random.Range(0, 100) > 95)
            {
                if (Action == null || !Action.gameObject.activeSelf)
                {
                    holdSwordId++;
                    if(holdSwordId == 2)
                    {
                        holdSwordId = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Starts drinking only when no drink is held and the bottle is still enabled. Disabling
        /// the bottle marks it as taken. Removing its rigidbody lets it follow LeftHandHoldPoint as
        /// a child at zero local offset.
        /// </summary>
        public void AttepmtToDrink(Rum rum, Vector3 velocity)
        {
            if (_currentDrink != null || !rum.enabled)
                return;

            rum.enabled = false;
            _currentDrink = rum;
            Destroy(rum.rigidbody);
            rum.transform.parent = LeftHandHoldPoint;
            rum.transform.localPosition = Vector3.zero;
            rum.transform.localRotation = Quaternion.identity;
            IsDrinking = true;
            Animation.Blend("Drink");
            StartCoroutine(ReleaseRum(rum, 3));
        }

        /// <summary>
        /// With time 3, each wait is 0.6 s. PassiveValue rises by 0.15 at 1.2 s, by 0.10 at 1.8 s
        /// and by 0.05 at 2.4 s: a total of +0.30 per bottle, which is not taken back here.
        /// </summary>
        IEnumerator ReleaseRum(Rum rum, float time)
        {
            yield return new WaitForSeconds(time / 5);

            yield return new WaitForSeconds(time / 5);
            PassiveValue += 0.15f;
            yield return new WaitForSeconds(time / 5);
            PassiveValue += 0.10f;
            yield return new WaitForSeconds(time / 5);
            PassiveValue += 0.05f;
            yield return new WaitForSeconds(time / 5);

            yield return new WaitForFixedUpdate();

            // The bottle may already be destroyed (for example by DestroyAllRum on death), so it
            // is checked again. If it still exists, it is unparented to the crab's parent and
            // given a fresh, light rigidbody thrown back and up.
            if (rum != null)
            {
                rum.transform.parent = transform.parent;

                if (rum.rigidbody == null)
                {
                    rum.rigidbody = rum.gameObject.AddComponent<Rigidbody>();
                    rum.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                    rum.rigidbody.useGravity = true;
                    rum.rigidbody.drag = 2;
                    rum.rigidbody.angularDrag = 1;
                    rum.rigidbody.AddForce((-transform.right + transform.up) * 50);
                    rum.rigidbody.AddTorque((-transform.right + transform.up) * 50);
                    rum.rigidbody.mass = 0.1f;
                }
            }
            // The drink slot is cleared before the final wait, so a new bottle can be taken while
            // the empty one lies around for 15 s.
            IsDrinking = false;
            _currentDrink = null;

            yield return new WaitForSeconds(15);

            if (rum != null)
            {
                Destroy(rum.gameObject);
            }
        }
    }
}
