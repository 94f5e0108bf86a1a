/*
 * A baby fish that copies its looks from the adult it will grow into, and is replaced by that
 * adult once it reaches AdultLevel. Assigning AdultFish is the key step: it copies the adult's eye
 * material and a tinted skin, counts the baby in FishAmountList under the adult's name, and hooks
 * the level, eat and death handlers; OnDestroy takes that count back. A baby owned by the player
 * (IsPlayersBaby set) is tracked in MyEnergy.Instance.Babies through OnEnable, OnDisable and the
 * death and growth handlers. Babies group with their own kind, are not scared by their adult kind,
 * and cry when hurt or fleeing.
 */
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things.Group;
using Assets.Code.Maps;
using Assets.Code.Things;
using Assets.Code.Things.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Assets.Code.GameLogic.UI.Settings;

namespace Assets.Code.GameLogic.Things.SpecialFishes
{
    public class Baby : Assets.Code.Things.Fish
    {

        /// <summary>
        /// The fish this baby will grow into
        /// </summary>
        private LivingEntity _adultFish;

        /// <summary>
        /// The skin for the baby
        /// </summary>
        [SerializeField]
        private SkinnedMeshRenderer skin;

        /// <summary>
        /// The eyes of the baby
        /// </summary>
        [SerializeField]
        private List<Eye> eyes;

        /// <summary>
        /// If the baby has became an adult or not
        /// </summary>
        private bool _adulted;

        /// <summary>
        /// The level the fish needs to be in order to become an adult
        /// </summary>
        public int AdultLevel = 3;

        /// <summary>
        /// Dictionary used to cache the materials used by this baby fish
        /// </summary>
        private static Dictionary<string, Material> _skinMaterials = new Dictionary<string, Material>();

        /// <summary>
        /// Get the skin of the baby
        /// </summary>
        /// <param name="adult"></param>
        /// <returns></returns>
        Material GetSkin(LivingEntity adult)
        {
            // Without a skin renderer there is nothing to tint, so null is returned.
            if (skin == null)
                return null;
            Material mat = null;
            // The cache is static and keyed by the adult's object name, so every baby of one adult
            // shares a single material across all instances.
            _skinMaterials.TryGetValue(adult.name, out mat);
            if (mat == null)
            {
                // On a cache miss, the colour is read from the _skinColor property of the first
                // active Eye under AdultFish, which is the same object SetSkin passes in.
                var col = AdultFish.GetComponentInChildren<Eye>().DefaultMaterial.GetColor("_skinColor");
                // A copy of the shared material is tinted, so the shared asset used by other
                // renderers stays unchanged.
                mat = (Material)Instantiate(skin.sharedMaterial);
                mat.color = col;
                _skinMaterials.Add(adult.name, mat);
            }
            return mat;
        }

        /// <summary>
        /// Is this a baby that belongs to the player
        /// </summary>
        public LivingEntity IsPlayersBaby { get; set; }

        /// <summary>
        /// The adult fish
        /// </summary>
        public LivingEntity AdultFish
        {
            get
            {
                return _adultFish;
            }
            // Each assignment reruns the whole setup, so a second assignment would add every
            // handler again and count the baby twice in FishAmountList.
            set
            {
                _adultFish = value;
                SetSkin();
                // FishAmountList counts live babies per adult name, and OnDestroy decrements the
                // same key.
                if (!FishAmountList.ContainsKey(_adultFish.name))
                {
                    FishAmountList.Add(_adultFish.name, 0);
                }
                FishAmountList[_adultFish.name]++;
                // The _adulted flag makes the promotion happen once, even if OnLevel fires again
                // before the deferred Destroy takes effect.
                OnLevel += delegate (int i)
                {
                    if (!_adulted && i >= AdultLevel)
                    {
                        _adulted = true;
                        // A player-owned baby leaves the player's baby count and pays survival
                        // currency. For example, a cost of 10 at AdultLevel 3 gives 1 + 10 × 0.25
                        // × 1.3 = 4.25.
                        if (IsPlayersBaby != null)
                        {
                            IsPlayersBaby = null;
                            MyEnergy.Instance.Babies--;
                            PlayerCurrency.SurvivalAmount += 1 + _adultFish.SurivivalCost * 0.25f  * (1 + 0.1f * AdultLevel);
                        }
                        // Unity defers Destroy to the end of the frame, so the lines below can
                        // still read this baby's transform and Scale.
                        Destroy(gameObject);
                        // The adult is spawned at the baby's position and scale, then given the
                        // baby's rotation.
                        var fish = NpcGenerator.SpawnFinal(_adultFish, transform.position, false, Scale);
                        fish.transform.rotation = transform.rotation;
                        // When the player controls this baby, control moves to the adult. OnDeath
                        // is cleared so none of the baby's death handlers run, the old
                        // PlayerController is destroyed, and a new one is added to the adult at
                        // AdultLevel.
                        if (IsMyPlayer)
                        {
                            OnDeath = null;

                            Destroy(PlayerController.Instance);
                            fish.gameObject.AddComponent<PlayerController>();
                            fish.Level = AdultLevel;
                            // The controlling player gets a further bonus. With a cost of 10 it is
                            // 1 + 10 × 0.5 = 6.
                            PlayerCurrency.SurvivalAmount += 1 + _adultFish.SurivivalCost * 0.5f;
                        }
                    }
                };
                OnEat += delegate (ActiveThing thing)
                {
                    // The int overload of Random.Range excludes its upper bound, so this picks
                    // BabyEat0 or BabyEat1. The sound is parented to the baby so it follows it.
                    AudioSoundEffect sfx = Audiomanager.Instance.PlaySoundEffect("BabyEat" + UnityEngine.Random.Range(0, 2), Position);
                    sfx.transform.parent = transform;
                    sfx.transform.localPosition = Vector3.zero;
                };
                OnDeath += delegate
                {
                    // Only a player-owned baby whose owner component is still enabled is removed
                    // from the count, and clearing IsPlayersBaby stops OnDisable from removing it
                    // a second time.
                    if (IsPlayersBaby != null && IsPlayersBaby.enabled)
                    {
                        IsPlayersBaby = null;
                        MyEnergy.Instance.Babies -= 1;
                    }
                };
            }
        }

        /// <summary>
        /// Baby don't scared of other object of the same type
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool ShouldGetScared(LivingEntity other)
        {
            // A baby is never scared of the adult kind it grows into. The check compares runtime
            // types, so AdultFish must already be set.
            if(AdultFish.GetType() == other.GetType())
                return false;
            return base.ShouldGetScared(other);
        }

        /// <summary>
        /// Grow
        /// </summary>
        /// <param name="damage"></param>
        public override void Grow(float damage)
        {
            // In Survival mode growth is multiplied by 1.5, so a value of 4 grows the baby by 6.
            if(Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
                base.Grow(damage*1.5f);
            else
                base.Grow(damage);
        }

        /// <summary>
        /// SomeTimes start to search for food
        /// </summary>
        protected override void Update()
        {
            base.Update();
            // Unless it is killing or dead, the baby is switched to seeking food whenever
            // Chance(50) passes, replacing whatever state the base Update chose.
            if (Chance(50) && state != State.Killing && state != State.Dead)
            {
                this.state = State.SeekingFood;
            }
        }

        /// <summary>
        /// Update the baby count
        /// </summary>
        void OnEnable()
        {
            // Adding here and subtracting in OnDisable keeps MyEnergy.Instance.Babies matched to
            // the enabled player-owned babies.
            if (IsPlayersBaby != null && IsPlayersBaby.enabled)
                MyEnergy.Instance.Babies += 1;
        }

        /// <summary>
        /// Update the baby count
        /// </summary>
        protected override void OnDisable()
        {
            if (IsPlayersBaby != null && IsPlayersBaby.enabled)
                MyEnergy.Instance.Babies -= 1;
        }
        
        /// <summary>
        /// Set the skin for the baby
        /// </summary>
        protected virtual void SetSkin()
        {
            if (skin == null)
                return;
            // The adult's eye is searched including inactive children, and its material goes to
            // both baby eyes, so the eyes list needs at least two entries.
            var eye = AdultFish.GetComponentInChildren<Eye>(true);
            eyes[0].DefaultMaterial = eye.DefaultMaterial;
            eyes[1].DefaultMaterial = eye.DefaultMaterial;
            // Assigning sharedMaterial applies the cached tinted copy without creating a separate
            // instance for this renderer.
            skin.sharedMaterial = GetSkin(AdultFish);
        }

        /// <summary>
        /// A hutting sound form the babies
        /// </summary>
        protected override void Escape()
        {
            base.Escape();
            // The cry plays only while alive and when Chance(10) passes. MaxHealth / Health,
            // clamped to 0.5–2, is passed to PlaySoundEffect and used as pitch: at full health it
            // is 1, at half health 2.
            if (Chance(10) && !Dead)
                {
                    AudioSoundEffect sfx = Audiomanager.Instance.PlaySoundEffect("BabyCry" + UnityEngine.Random.Range(0, 3), Position, Mathf.Clamp(MaxHealth / Health, 0.5f, 2f));
                    sfx.Pitch = Mathf.Clamp(MaxHealth / Health, 0.5f, 2f);
                    sfx.transform.parent = transform;
                    sfx.transform.localPosition = Vector3.zero;
                }
        }

        /// <summary>
        /// A hutting sound form the babies
        /// </summary>
        public override void OnGotScared()
        {
            base.OnGotScared();
            if(!Dead)
                {
                    // The default cry is one of BabyCry0 to BabyCry2, and a non-empty ScaredSound
                    // list replaces it with a random clip name from that list.
                    string name = ("BabyCry" + UnityEngine.Random.Range(0, 3));
                    if (ScaredSound.Count > 0)
                    {
                        name = ScaredSound[UnityEngine.Random.Range(0, ScaredSound.Count)].name;
                    }
                    AudioSoundEffect sfx = Audiomanager.Instance.PlaySoundEffect(name, Position);
                    // Here pitch is Health / MaxHealth, so a hurt baby sounds lower. At half
                    // health it is 0.5, and at 30% it is clamped up to 0.5.
                    sfx.Pitch = Mathf.Clamp(Health / MaxHealth, 0.5f, 2f);
                    sfx.transform.parent = transform;
                    sfx.transform.localPosition = Vector3.zero;
                }
        }

        /// <summary>
        /// Stay with the group and occasionally go to the opposite direction from the group
        /// </summary>
        protected override void StayWithGroup()
        {
            // The leader keeps its own steering and does not follow the group.
            if (Group.Leader == this)
                return;
            bool goforward = false;
            var c = Center();
            // More than 1 unit from the group centre, the baby swims back; more than 2 units away,
            // it also sprints.
            var dist = Vector3.Distance(Position, c);
            if (dist > 1)
            {
                goforward = true;
                IsSwimming = true;
                if(dist > 2)
                    IsSprinting = true;
            }
            // Within 1 unit, the baby still turns if it is nearer the point behind the centre (c -
            // Direction) than the point ahead (c + Direction), so it ends up on the group's
            // leading side.
            if (!goforward && Vector3.Distance(Position, c + Group.Direction) > Vector3.Distance(Position, c - Group.Direction))
            {
                goforward = true;
            }
            if (goforward)
            {
                // The turn is at most 15 degrees per call toward the point one Direction ahead of
                // the centre, so the baby steers instead of snapping.
                TargetRotation = Quaternion.RotateTowards(TargetRotation, Quaternion.LookRotation(c + Group.Direction - Position), 15);
            }
        }

        /// <summary>
        /// Create a group with the fish it meets
        /// </summary>
        /// <param name="other"></param>
        public override void Confront(ActiveThing other)
        {
            // Only fish of a different kind go through the base confrontation. The baby's own
            // adult kind is never confronted.
            if (other.GetType() != AdultFish.GetType())
            {
                base.Confront(other);
            }

            // An ungrouped baby meeting its adult kind, or another baby of the same adult, groups
            // with it instead.
            bool ignoreSexually = other.GetType() == AdultFish.GetType() && Group == null;

            if (other is Baby && (other as Baby)._adultFish == AdultFish && Group == null)
            {
                ignoreSexually = true;
            }

            // Both routes here need this baby to be ungrouped. It forms a new group with the other
            // fish, or joins that fish's group if it has fewer than 50 members.
            if (ignoreSexually)
            {
                Fish fish = other as Fish;
                if (Group == null)
                {
                    if (fish.Group == null)
                    {
                        LivingEntityGroup.CreateGroup(this, fish);
                    }
                    else if (fish.Group.LivingEntityes.Count < 50)
                    {
                        fish.Group.AddLivingEntity(this);
                    }
                }
                else if (fish.Group != null && fish.Group.LivingEntityes.Count + Group.LivingEntityes.Count <= 50)
                {
                    LivingEntityGroup.MergeGroups(Group, fish.Group);
                }
            }
        }

        /// <summary>
        /// Play a call for help when the baby takes damage
        /// </summary>
        /// <param name="damage">The damage</param>
        /// <param name="Attacker">The attacker</param>
        public override void TakeDamage(float damage, LivingEntity Attacker, DamageType type)
        {
            // After the base damage is applied, a living baby calls for help. Health / MaxHealth,
            // clamped to 0.5–2, is passed to PlaySoundEffect and used as pitch.
            base.TakeDamage(damage, Attacker, type);
            if (!Dead)
            {
                AudioSoundEffect sfx = Audiomanager.Instance.PlaySoundEffect("BabyHelp0",
                    Position, Mathf.Clamp(Health / MaxHealth, 0.5f, 2f));
                sfx.Pitch = Mathf.Clamp(Health / MaxHealth, 0.5f, 2f);
                sfx.transform.parent = transform;
                sfx.transform.localPosition = Vector3.zero;
            }
        }

        /// <summary>
        /// Tries to find a group within long distance
        /// </summary>
        protected override void FindGroupBigDistance()
        {
            // This passes on about 3% of calls, since Random.Range(0f, 100f) must exceed 97. It
            // also needs IsKoridor to be false, MakeGroups to be set, no current group and a
            // Branch.
            if (!Map.Instance.IsKoridor && MakeGroups && Random.Range(0f, 100f) > 97f && Group == null && Branch != null)
            {
                List<ActiveThing> list = Branch.ObjectsVisible;
                for (int i = 0; i < list.Count; i++)
                {
                    Fish fish = list[i] as Fish;
                    // Only fish of exactly the adult's runtime type match, so other babies are
                    // never picked here.
                    if (fish != null && fish.GetType() == AdultFish.GetType())
                    {
                        if (fish.Group == null)
                        {
                            LivingEntityGroup.CreateGroup(this, fish);
                        }
                        else
                        {
                            // Unlike Confront, this path ignores the 50-member cap; the baby
                            // joins the first match only.
                            fish.Group.AddLivingEntity(this);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Update the baby count
        /// </summary>
        protected override void OnDestroy()
        {
            // Removes this baby from the per-adult count. A baby whose AdultFish was never set was
            // never counted, so it is skipped.
            base.OnDestroy();
            if (AdultFish != null)
            {
                FishAmountList[AdultFish.name]--;
            }
        }

        private void UNetVersion()
        {
        }

        /// <summary>
        /// Baby adds no networked fields of its own, so serialization is left entirely to the base
        /// Fish.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }


    /// <summary>
    /// Represents a baby anglia
    /// </summary>
    public class BabyAngler : Baby
    {
        private void UNetVersion()
        {
        }

        /// <summary>
        /// BabyAngler only forwards network serialization to Baby, so its looks and growth come
        /// from whichever adult it is given.
        /// </summary>
        public override bool OnSerialize(NetworkWriter writer, bool forceAll)
        {
            return base.OnSerialize(writer, forceAll);
        }

        public override void OnDeserialize(NetworkReader reader, bool initialState)
        {
            base.OnDeserialize(reader, initialState);
        }
    }
}
