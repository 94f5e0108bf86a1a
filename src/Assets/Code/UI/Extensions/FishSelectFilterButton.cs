/*
 * Builds and runs a horizontal carousel for choosing a creature, and shows a detail panel for the
 * current choice. OnClick destroys the buttons from any earlier build and loads every LivingEntity
 * prefab under Resources "NPCS". It sorts them by cost, or by survival cost in Survival mode, and
 * clones the template button once per creature with a small posed preview model. Update eases each
 * button toward a slot relative to Selected, hides buttons more than two slots away and spins the
 * large preview. OnClicked and the skin arrows change Selected or SelectedSkin and call
 * RefreshDetails, which fills the stat labels, price colour, ability tooltips and large preview.
 * SPAWN checks achievements, price and CanBeSelected again before it stores the choice in
 * FishSelectButton's static fields and removes the current player creature; RefreshDetails,
 * OnClicked and SPAWN all index Buttons, so OnClick must run first.
 */
using System;
using System.Collections.Generic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.Things.Extensions;
using Assets.Code.GameLogic.Things.SpecialFishes;
using Assets.Code.GameLogic.UI;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.Things;
using Assets.Game.Code.Entities.Display;
using Code.Core.Client.UI.Scripts;
using UnityEngine;

namespace Assets.Code.UI.Extensions
{
    public class FishSelectFilterButton : MonoBehaviour
    {
        /// <summary>
        /// Template for every carousel button. Its parent holds all generated buttons, it survives
        /// each rebuild, it is hidden after cloning, and its layer is copied onto every preview
        /// model.
        /// </summary>
        [SerializeField] private FishSelectButton exampleButton;

        /// <summary>
        /// Null until OnClick runs, and Update does nothing while it is null. Its order is the
        /// sorted creature order, and Selected indexes into it.
        /// </summary>
        private List<FishSelectButton> Buttons;
        /// <summary>
        /// Update returns at once while this object is inactive in the hierarchy, so the carousel
        /// only animates while the panel is shown.
        /// </summary>
        public Transform		       parentSlider;
        /// <summary>
        /// Parent of the large preview model. RefreshDetails destroys its children before adding a
        /// new model, and Update spins it 30 degrees per unscaled second.
        /// </summary>
        public Transform             ModelRoot;
        public tk2dTextMesh          Price, HP, DMG, BITE_SPEED, SPEED, MAX_SPEED, TURN_SPEED, STEERING, DRAG, WEIGHT, SKIN, JAWS, DEPTH, TEMP, GROUP, ROAM, REPRODUC;

        private Vector3 OriginalSliderPos;


        /// <summary>
        /// Distance between neighbouring carousel slots, used both for the first layout in OnClick
        /// and for the target positions in Update.
        /// </summary>
        private Vector3 STEP = new Vector3(5f, 0f, 0f);

        /// <summary>
        /// Index into Buttons. It is not checked against the list length here, and it is not reset
        /// when OnClick rebuilds the list.
        /// </summary>
        public int Selected;
        /// <summary>
        /// -1 selects the base creature, and 0 to Skins.Count - 1 select a skin. The arrows move it
        /// by one, and RefreshDetails brings it back into range.
        /// </summary>
        private int SelectedSkin = -1;

        public tk2dSprite CurrencySprite;

        public Questionmark Passive, Active, Ultimate, Damage, Defence;
        public Icon PassiveI, ActiveI, UltimateI, DamageI, DefenceI;

        /// <summary>
        /// Static cache shared by every instance of this component, filled on first read of
        /// LockedMaterial.
        /// </summary>
        private static Material _lockedMaterial;
        public  tk2dTextMesh    PlayButton, LockedText;

        /// <summary>
        /// RefreshDetails shows exactly one of these two: LockedAnchor while an achievement is
        /// missing, UnlockedAnchor otherwise.
        /// </summary>
        public GameObject LockedAnchor, UnlockedAnchor;

        public tk2dUIItem NextSkin, PreviousSkin;

        /// <summary>
        /// Each toggle is refreshed with the shown creature's name at the end of RefreshDetails.
        /// </summary>
        [SerializeField]
        private AllowedToSpawnToggleButton AllowBotSpawn;

        [SerializeField]
        private AllowedToSpawnToggleButton AllowPlayerSpawn;

        /// <summary>
        /// Loads "Materials/Locked" from Resources on the first read. A null result is not cached,
        /// so a failed load is tried again on the next read. The setter replaces the cached
        /// material for all instances.
        /// </summary>
        private static Material LockedMaterial
        {
            get
            {
                if (_lockedMaterial == null)
                {
                    _lockedMaterial = Resources.Load<Material>("Materials/Locked");
                }

                return _lockedMaterial;
            }
            set
            {
                _lockedMaterial = value;
            }
        }

        /// <summary>
        /// Runs once when the component starts.
        /// </summary>
        private void Start()
        {
            // Saves the slider's local position as it was at start.
            OriginalSliderPos = parentSlider.transform.localPosition;


            // The arrows only change SelectedSkin by one and leave wrapping to RefreshDetails.
            // RefreshDetails reads Buttons[Selected], so a click before OnClick has built Buttons
            // would throw.
            NextSkin.OnClick += () =>
            {
                SelectedSkin++;
                RefreshDetails();
            };

            PreviousSkin.OnClick += () =>
            {
                SelectedSkin--;
                RefreshDetails();
            };
        }
       /// <summary>
       /// Rebuilds the whole carousel from the prefabs. It can run again, because each run removes
       /// the buttons made before.
       /// </summary>
       private void OnClick()
       {
            // Destroy only takes effect at the end of the frame, so childCount stays the same
            // during this loop and every index stays valid.
            for (int i = 0; i < exampleButton.transform.parent.childCount; i++)
            {
                var child = exampleButton.transform.parent.GetChild(i).gameObject;
                if (child != exampleButton.gameObject)
                {
                    Destroy(child);
                }
            }
            exampleButton.gameObject.SetActive(true);
            Vector3 offset = Vector3.zero;
            var entities = new List<LivingEntity>();
            entities.AddRange(Resources.LoadAll<LivingEntity>("NPCS"));
            // List.Sort is not stable. In Survival mode the second sort decides the order, and
            // creatures with equal SurivivalCost do not surely keep their Cost order.
            entities.Sort((a, b) => a.Cost.CompareTo(b.Cost));
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
            {
                entities.Sort((a, b) => a.SurivivalCost.CompareTo(b.SurivivalCost));
            }
            // A new list is made, but Selected keeps its old value and now indexes into the
            // rebuilt list.
            Buttons = new List<FishSelectButton>();
            foreach (var livingEntity in entities)
            {
                // A NullReferenceException while building one creature, such as a missing child or
                // Animation, is logged, and that creature is left out of Buttons. A clone made
                // before the throw stays under the parent.
                try
                {
                    var button = Instantiate(exampleButton.gameObject).GetComponent<FishSelectButton>();
                    button.transform.parent        = exampleButton.transform.parent;
                    // offset grows by STEP for each creature, so the nth button starts at n * (5, 0, 0)
                    // from the template.
                    button.transform.localPosition = exampleButton.transform.localPosition + offset;
                    button.transform.localScale    = Vector3.one;
                    button.Filter                  = this;
                    offset                         += STEP;
                    button.ThisLivingEntity        = livingEntity;

                    // A creature is unlocked only if every RequiresAchievement on it is achieved.
                    // The loop stops at the first one that is missing, which leaves
                    // shouldBeenabled false.
                    var achieveCheck = livingEntity.GetComponents<RequiresAchievement>();
                    var shouldBeenabled = true;
                    if (achieveCheck.Length > 0)
                    {
                        for (var index = 0; index < achieveCheck.Length; index++)
                        {
                            var requirement = achieveCheck[index];
                            shouldBeenabled = SteamStatsAndAchievements.IsAchieved(requirement.Achievement);
                            if (!shouldBeenabled) break;
                        }
                        button.LockedSprite.gameObject.SetActive(!shouldBeenabled);
                    }
                    else
                    {
                        button.LockedSprite.gameObject.SetActive(false);
                    }
                    if (shouldBeenabled)
                    {
                        // A locked creature gets an empty label, so only its greyed model shows
                        // what it is.
                        button.GetComponent<tk2dTextMesh>().text = livingEntity.name;
                    }
                    else
                    {
                        button.GetComponent<tk2dTextMesh>().text = string.Empty;
                    }
                    // The prefab's first child is taken as its model and copied. The three
                    // FollowTargetRotation component types are then destroyed on the copy so they
                    // stop acting on it.
                    var targetModel = Instantiate(livingEntity.transform.GetChild(0).gameObject);
                    var removeComponentsList = new List<MonoBehaviour>();
                    removeComponentsList.AddRange(targetModel.GetComponentsInChildren<FollowTargetRotation>());
                    removeComponentsList.AddRange(targetModel.GetComponentsInChildren<FollowTargetRotation2>());
                    removeComponentsList.AddRange(targetModel.GetComponentsInChildren<FollowTargetRotation3>());
                    foreach (var component in removeComponentsList)
                    {
                        Destroy(component);
                    }
                    targetModel.transform.parent      = button.transform;
                    targetModel.transform.localScale  = Vector3.one * 3;
                    // The model's offset inside its prefab is scaled by 5 and added to (0, 1, 3).
                    // For example, a child at (0, 0.2, 0) ends up at (0, 2, 3).
                    targetModel.transform.localPosition = new Vector3(0, 1, 3) + livingEntity.transform.GetChild(0).localPosition * 5;
                    targetModel.transform.localEulerAngles = new Vector3(0, 46.2f, 0);
                    // These type checks are separate ifs, not else-ifs, so a creature that matches
                    // several of them keeps the values of the last one that matched.
                    if (livingEntity is Placoderm)
                    {
                        targetModel.transform.localPosition += new Vector3(1.17f, 0, 0);
                    }
                    if (livingEntity is Titanichtys)
                    {
                        targetModel.transform.localEulerAngles = new Vector3(0, 136.4f, 0);
                    }
                    // The speed is divided by timeScale so the preview plays at normal pace while
                    // game time is slowed. At timeScale 0.5 the speed becomes 2. Without an
                    // Animation component this line throws and is caught at 256.
                    if (targetModel.GetComponent<Animation>().GetClip("Idle") != null)
                    {
                        targetModel.GetComponent<Animation>().Play("Idle");
                        targetModel.GetComponent<Animation>()["Idle"].speed = 1f / Time.timeScale;
                    }
                    if (targetModel.GetComponent<Animation>()["Drink"] != null)
                    {
                        targetModel.GetComponent<Animation>()["Drink"].speed = 1f / Time.timeScale;
                    }
                    // The button keeps this Animation, so the button can drive the clip of its own
                    // preview.
                    button.Animation = targetModel.GetComponent<Animation>();

                    if (livingEntity is MantisShrimp)
                    {
                        targetModel.transform.localScale       = Vector3.one * 2f;
                        targetModel.transform.localEulerAngles = new Vector3(0, 151.06f, 0);
                        targetModel.transform.localPosition    = Vector3.up * 1.35f;
                    }

                    if (livingEntity is Crab)
                    {
                        targetModel.transform.localScale       = Vector3.one * 0.7f;
                        targetModel.transform.localEulerAngles = new Vector3(0, 151.06f, 0);
                    }

                    if (livingEntity is ColosalCrab || livingEntity is Seal)
                    {
                        targetModel.transform.localScale       = Vector3.one * 1.3f;
                        targetModel.transform.localEulerAngles = new Vector3(0, 151.06f, 0);
                        targetModel.transform.localPosition    = Vector3.up * 0.8f;
                    }

                    if (livingEntity is Megalograptus)
                    {
                        targetModel.transform.localEulerAngles = new Vector3(0, 151.06f, 0);
                    }

                    if (livingEntity is CuttleFish)
                    {
                        targetModel.transform.localPosition    = Vector3.up * 1.15f;
                        targetModel.transform.localEulerAngles = new Vector3(0, 221.06f, 0);
                    }

                    if (livingEntity is MarineLizardWalkable)
                    {
                        targetModel.transform.localPosition    = Vector3.up;
                        targetModel.transform.localEulerAngles = new Vector3(9, 148, 0);
                        // Plays a standing clip instead of the idle clip started above.
                        targetModel.GetComponent<Animation>().Play("Stand-R0");
                    }

                    if (livingEntity is Pliosaurus)
                    {
                        targetModel.transform.localPosition    = Vector3.up;
                        targetModel.transform.localEulerAngles = new Vector3(9, 148, 0);
                    }

                    if (livingEntity is Mosasaurus)
                    {
                        targetModel.transform.localPosition    = Vector3.up;
                        targetModel.transform.localEulerAngles = new Vector3(9, 148, 0);
                    }

                    // Every child, inactive ones included, is put on the template's layer, so the
                    // model sits on the same layer as its button.
                    foreach (var transform in targetModel.GetComponentsInChildren<Transform>(true))
                    {
                        transform.gameObject.layer = exampleButton.gameObject.layer;
                    }

                    // Colliders are disabled so that the preview takes no part in physics or
                    // raycasts.
                    foreach (var collider in targetModel.GetComponentsInChildren<Collider>(true))
                    {
                        collider.enabled = false;
                    }

                    // Each LOD group is flattened: its first child is moved up to the group's
                    // parent at zero position and unit scale, and the group object is destroyed
                    // together with its other LOD children.
                    foreach (var lodGroup in targetModel.GetComponentsInChildren<LODGroup>(true))
                    {
                        var trans = lodGroup.transform.GetChild(0);
                        trans.parent              = lodGroup.transform.parent;
                        trans.transform.localPosition = Vector3.zero;
                        trans.transform.localScale    = Vector3.one;
                        Destroy(lodGroup.gameObject);
                    }

                    // Every renderer of a locked creature gets the shared locked material.
                    if (!shouldBeenabled)
                    {
                        foreach (var r in targetModel.GetComponentsInChildren<Renderer>())
                        {
                            r.material = LockedMaterial;
                        }
                    }
                    Buttons.Add(button);
                }
                catch (NullReferenceException e)
                {
                    Debug.LogException(e);
                }
            }
            exampleButton.gameObject.SetActive(false);
            // RefreshDetails indexes Buttons[Selected], so it is skipped when no creature could be
            // built.
            if (Buttons.Count > 0)
            {
                RefreshDetails();
            }
        }

        /// <summary>
        /// Decides whether the local player may spawn as this creature. In Survival mode the
        /// creature needs a spawn type other than NONE and IsPlayable. In an online game only the
        /// server settings count: a name missing from FishSpawnsEnabled returns false. Offline,
        /// IsPlayable decides.
        /// </summary>
        private static Boolean CanBeSelected(LivingEntity fish)
        {
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
            {
                return fish.SpawnType != LivingEntity.SurvivalSpawnType.NONE && fish.IsPlayable;
            }
            else
            {
                if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer
                    )
                {
                    if(!CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled.ContainsKey(fish.name))
                    {
                        return false;
                    }

                    return CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled[fish.name].AllowPlayerSpawn;
                    
                }

                return fish != null && fish.IsPlayable;
            }
        }

        /// <summary>
        /// Moves each button one step nearer its target every frame. It uses unscaled time, so the
        /// menu still animates while game time is slowed or paused.
        /// </summary>
        private void Update()
        {
            if (!parentSlider.gameObject.activeInHierarchy)
            {
                return;
            }
            if (Buttons == null) return;
            for (int i = 0; i < Buttons.Count; i++)
            {
                var           fishSelectButton = Buttons[i];
                if (fishSelectButton == null) continue;
                Boolean       selected         = Selected == i;
                int           offset           = i - Selected;
                // Only buttons within two slots of the selection are shown, so at most five are
                // visible. For example, with Selected 4, indices 2 to 6 are shown.
                Boolean       visible          = Math.Abs(offset) <= 2;
                if (selected)
                {
                    // Lerp with t = unscaledDeltaTime * 5 moves each value a part of the way to
                    // its target every frame. At 60 fps that is about 8% of the remaining gap,
                    // which gives an ease-out.
                    fishSelectButton.Text.scale = Vector3.Lerp(fishSelectButton.Text.scale, Vector3.one * 0.4f, Time.unscaledDeltaTime * 5f);
                    fishSelectButton.transform.localScale = Vector3.Lerp(fishSelectButton.transform.localScale, Vector3.one * 1.5f, Time.unscaledDeltaTime * 5f);
                    // offset is always 0 for the selected button, so it eases toward (0, -1, 0),
                    // centred and slightly lowered.
                    fishSelectButton.transform.localPosition = Vector3.Lerp(fishSelectButton.transform.localPosition, offset * STEP + Vector3.down * 1, Time.unscaledDeltaTime * 5f);
                }
                else
                {
                    fishSelectButton.Text.scale = Vector3.Lerp(fishSelectButton.Text.scale, Vector3.one * 0.25f, Time.unscaledDeltaTime * 5f);

                    // A button that was hidden last frame does not lerp. It jumps straight to its
                    // start spot, so it never flies across the screen from an old position.
                    if (fishSelectButton.gameObject.activeSelf)
                    {
                        fishSelectButton.transform.localScale    = Vector3.Lerp(fishSelectButton.transform.localScale, Vector3.one, Time.unscaledDeltaTime * 5f);
                        fishSelectButton.transform.localPosition = Vector3.Lerp(fishSelectButton.transform.localPosition, offset * STEP, Time.unscaledDeltaTime * 5f);
                    }
                    else
                    {
                        fishSelectButton.transform.localScale = Vector3.one;
                        var plus = offset <= 0 ? -1 : 1;
                        // A hidden button is placed one STEP further out than its slot, so when it
                        // becomes visible it slides in from the edge. For offset = 3 it sits at 4 *
                        // STEP = (20, 0, 0).
                        fishSelectButton.transform.localPosition = ((offset + (plus)) * STEP);
                    }
                }
                // Visibility is set after the position. When selection moves and a hidden button
                // reaches offset 2, this frame places it at (2 + 1) * STEP = (15, 0, 0) and shows
                // it. From the next frame it lerps toward (10, 0, 0).
                fishSelectButton.gameObject.SetActive(visible);
            }
            ModelRoot.localEulerAngles += Vector3.up * Time.unscaledDeltaTime * 30;
        }


        /// <summary>
        /// Called with the button that was clicked. A button found in Buttons becomes the
        /// selection, a sound plays and the panel refreshes. Any other button only logs an error.
        /// </summary>
        public void OnClicked(FishSelectButton button)
        {
            if (Buttons.Contains(button))
            {
                // SelectedSkin is not reset here, so the skin index carries over to the new
                // creature. The wrapping in RefreshDetails keeps it in range for that creature.
                Selected      = Buttons.IndexOf(button);
                Audiomanager.Instance.PlaySoundEffect("SelectFish", 1f);
                RefreshDetails();
                return;
            }
            Debug.LogError("buttons not containg");
        }

        /// <summary>
        /// Fills the whole detail panel for the selected creature, or for its skin. If the skin is
        /// a separate LivingEntity, its own stats, achievements and model are used in place of the
        /// base creature's.
        /// </summary>
        private void RefreshDetails()
        {
            var l = Buttons[Selected].ThisLivingEntity;
            // SelectedSkin -1 means the base creature. Moving past the last skin wraps back to -1,
            // and back from -1 to the last skin.
            if (l.Skins.Count > 0)
            {
                if (SelectedSkin < -1)
                {
                    SelectedSkin = l.Skins.Count - 1;
                }

                if (SelectedSkin >= l.Skins.Count)
                {
                    SelectedSkin = -1;
                }
                // From here on l may be the skin object, while Buttons still holds the base
                // creature.
                if (SelectedSkin != -1)
                {
                    l = Buttons[Selected].ThisLivingEntity.Skins[SelectedSkin];
                }

                NextSkin.gameObject.SetActive(true);
                PreviousSkin.gameObject.SetActive(true);
            }
            else
            {
                NextSkin.gameObject.SetActive(false);
                PreviousSkin.gameObject.SetActive(false);
                SelectedSkin = -1;
            }
            // A Sail component, if present, overrides the drag, max speed and steering text
            // further down.
            var sail           = l.GetComponent<Sail>();
            var achievementComponent = l.GetComponents<RequiresAchievement>();
            var isUnlockedViaSteam = true;
            RequiresAchievement selectedAchievement = null;
            int index;
            // The first missing achievement is kept so LockedText can name it. If none is missing,
            // selectedAchievement stays null and LockedText is left unchanged.
            if (achievementComponent.Length > 0)
            {
                for (index = 0; index < achievementComponent.Length; index++)
                {
                    if (!SteamStatsAndAchievements.IsAchieved(achievementComponent[index].Achievement))
                    {
                        isUnlockedViaSteam = false;
                        selectedAchievement = achievementComponent[index];
                        break;
                    }
                }
            }

            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
            {
                // Price 0 shows "Free". The three colour checks exclude each other: red when the
                // player has less, yellow when the amounts are equal, green when the player has
                // more.
                Price.text = l.SurivivalCost != 0 ? l.SurivivalCost + string.Empty : "Free";
                if (PlayerCurrency.SurvivalAmount < l.SurivivalCost)
                {
                    Price.color = Color.red;
                }

                if (PlayerCurrency.SurvivalAmount == l.SurivivalCost)
                {
                    Price.color = Color.yellow;
                }

                if (PlayerCurrency.SurvivalAmount > l.SurivivalCost)
                {
                    Price.color = Color.green;
                }
            }
            else
            {
                // Online, the server settings' price for this name replaces Cost. If the name has
                // no entry, Cost is shown.
                var price = l.Cost;
                if (CustomNetworkManager.IsClient || CustomNetworkManager.IsServer
                    )
                {
                    if(CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled.ContainsKey(l.name))
                    {
                        price = CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled[l.name].Price;
                    }
                    
                }
                Price.text = price != 0 ? price + string.Empty : "Free";
                if (PlayerCurrency.Amount < price)
                {
                    Price.color = Color.red;
                }
                if (PlayerCurrency.Amount == price)
                {
                    Price.color = Color.yellow;
                }
                if (PlayerCurrency.Amount > price)
                {
                    Price.color = Color.green;
                }
            }
            if (!isUnlockedViaSteam)
            {
                LockedText.text =
                    "Requires achievement:\n"
                    + SteamStatsAndAchievements.GetName(selectedAchievement.Achievement) + ": "
                    + SteamStatsAndAchievements.GetDescription(selectedAchievement.Achievement);
            }
            // A locked creature shows the "locked" sprite. Otherwise the sprite follows the
            // currency of the game mode.
            CurrencySprite.SetSprite(!isUnlockedViaSteam ? "locked" : Gameplay.Instance.GameMode == Gameplay.Mode.Survival ? "currency2" : "currency");
            LockedAnchor.SetActive(!isUnlockedViaSteam);
            UnlockedAnchor.SetActive(isUnlockedViaSteam);
            // The displayed values are derived: AttackSpeed 2 gives "1.5/s". MovemSpeed 3 gives
            // "+3m/s" and a max of "15m/s". Drag comes from the static Fish.Drag times 10.
            BITE_SPEED.text = (l.AttackSpeed * 0.75f).ToString("0.0") + "/s";
            SPEED.text      = "+" + l.MovemSpeed + "m/s";
            MAX_SPEED.text  = 5 * l.MovemSpeed + "m/s";
            DRAG.text       = "-" + (Fish.Drag * 10) + "%/s";
            STEERING.text   = 1.5f + string.Empty;
            // Turn speed is only set for Fish. The turn speed and drag rows are hidden for any
            // other creature.
            if (l is Fish)
            {
                TURN_SPEED.text = (l as Fish).RotationSpeed + "°/s";
            }
            DRAG.transform.parent.gameObject.SetActive(l is Fish);
            TURN_SPEED.transform.parent.gameObject.SetActive(l is Fish);
            // A creature with a sail shows the sail's own values: drag at 1x, max speed at 2x, and
            // its steering strength.
            if (sail)
            {
                DRAG.text      = "-" + 1 * sail.Drag + "%/s";
                MAX_SPEED.text = 2 * sail.MaxSpeed + "m/s";
                STEERING.text  = sail.SteeringStrenght + string.Empty;
            }
            // The weight is MinSize to the sixth power times 25. MinSize 1 gives "25.00KG", and
            // MinSize 2 gives 64 * 25 = "1600.00KG".
            WEIGHT.text = (l.MinSize * l.MinSize * l.MinSize * l.MinSize * l.MinSize * 5 * l.MinSize * 5).ToString("0.00") + "KG";
            DMG.text    = (LivingEntity.CalculateDamage(l.MinSize) * 100 * l.DamageStat).ToString("0") + string.Empty;
            HP.text     = (ActiveThing.CalculateMaxHP(l.MinSize, l.HealthStat) * 100).ToString("0") + string.Empty;
            SKIN.text   = l.Skin.ToString();
            JAWS.text   = l.Mouth.ToString();
            // The minimum depth is only shown when it is negative. MinDepth -10 with MaxDepth 50
            // gives "-10 - 50m", and MinDepth 0 gives "50m".
            DEPTH.text  = (l.MinDepth < 0 ? l.MinDepth + " - " : string.Empty) + l.MaxDepth + "m";
            string temperatureMin = string.Empty;
            string                                                                  temperatureMax = string.Empty;
            // The bands are: below 0 Freezing, below 5 Cold, below 10 Chill, below 15 Cool, below
            // 30 Warm. A value of 30 or more leaves the text empty, so MinTemp 12 with MaxTemp 35
            // gives "Cool - ".
            if (l.MinTemp < 0)
            {
                temperatureMin = "Freezing";
            }
            else if (l.MinTemp < 5)
            {
                temperatureMin = "Cold";
            }
            else if (l.MinTemp < 10)
            {
                temperatureMin = "Chill";
            }
            else if (l.MinTemp < 15)
            {
                temperatureMin = "Cool";
            }
            else if (l.MinTemp < 30)
            {
                temperatureMin = "Warm";
            }

            if (l.MaxTemp < 0)
            {
                temperatureMax = "Freezing";
            }
            else if (l.MaxTemp < 5)
            {
                temperatureMax = "Cold";
            }
            else if (l.MaxTemp < 10)
            {
                temperatureMax = "Chill";
            }
            else if (l.MaxTemp < 15)
            {
                temperatureMax = "Cool";
            }
            else if (l.MaxTemp < 30)
            {
                temperatureMax = "Warm";
            }
            TEMP.text    = temperatureMin + " - " + temperatureMax;
            GROUP.text   = !l.MakeGroups ? "No" : "Yes";
            var roamText = string.Empty;
            // These thresholds are checked from highest to lowest. 0.25 gives "Far" and 0.1 gives
            // "Close". A value of 0.01 or less leaves the text empty.
            if (l.RoamStrenght > 0.29)
            {
                roamText = "Very Far";
            }
            else if (l.RoamStrenght > 0.2)
            {
                roamText = "Far";
            }
            else if (l.RoamStrenght > 0.12)
            {
                roamText = "Average";
            }
            else if (l.RoamStrenght > 0.05)
            {
                roamText = "Close";
            }
            else if (l.RoamStrenght > 0.01)
            {
                roamText = "Very Close";
            }

            ROAM.text     = roamText;
            REPRODUC.text = l.SpawnType.ToString();
            // The old preview is destroyed at the end of the frame, so for the rest of this frame
            // it still exists next to the new one.
            for (int i = 0; i < ModelRoot.childCount; i++)
            {
                Destroy(ModelRoot.GetChild(i).gameObject);
            }
            // Each ability tooltip is enabled and filled when the creature has that ability. When
            // it does not, the tooltip is disabled and the icon cleared.
            if (l.Passive != null)
            {
                Passive.enabled    = true;
                PassiveI.Texture   = l.Passive.Icon;
                Passive.title      = "Passive: " + l.Passive.name;
                Passive.text       = l.Passive.Description;
                Passive.icon       = l.Passive.Icon;
            }
            else
            {
                PassiveI.Texture  = null;
                Passive.enabled = false;
            }

            if (l.Active != null)
            {
                Active.enabled    = true;
                ActiveI.Texture   = l.Active.Icon;
                Active.title      = "Active: " + l.Active.name;
                Active.text       = l.Active.Description;
                Active.icon       = l.Active.Icon;
            }
            else
            {
                ActiveI.Texture  = null;
                Active.enabled = false;
            }

            if (l.Ultimate != null)
            {
                Ultimate.enabled  = true;
                UltimateI.Texture = l.Ultimate.Icon;
                Ultimate.title    = "Ultimate: " + l.Ultimate.name;
                Ultimate.text     = l.Ultimate.Description;
            }
            else
            {
                UltimateI.Texture  = null;
                Ultimate.enabled = false;
            }
            // Sets the Defence tooltip for the creature's skin type. A value not listed here keeps
            // the text from the last refresh.
            switch (l.Skin)
            {
                case ActiveThing.SkinType.Leather:
                    Defence.title = "Protection bonus: None";
                    Defence.text = "Increased acceleration and turning speed by +30%." +
                                   "\n\nIs vulnerable to teeth attacks, those deal additional +30% damage." +
                                   "\nBut reduces damage from all other attacks by -15%.";
                    break;
                case ActiveThing.SkinType.Scale:
                    Defence.title = "Protection bonus: Scales";
                    Defence.text = "Scales are the most popular protection amongst fish due to its multifunctionality." +
                                   "\n\nIt has no disadvantages and no advantages." + "\n\nReduces all damage taken by -15%";
                    break;
                case ActiveThing.SkinType.Plate:
                    Defence.title = "Protection bonus: Plate";
                    Defence.text = "Thick armor reduces acceleration and turning speed by -30%." + "" +
                                   "\n\nIs vulnerable to beak / crush attacks, those deal additional +30% damage." +
                                   "\n\nBut reduces damage from all other attacks by -30%." +
                                   "\n\nTeeth attacks often slide and fail to remain bitten in. Those who manage to do so will not last longer than 1sec.";
                    break;
            }

            // Sets the Damage tooltip for the mouth type. The default case also leaves the text
            // from the last refresh.
            switch (l.Mouth)
            {
                case ActiveThing.MouthType.Empty:
                    Damage.title = "Attack bonus: None";
                    Damage.text = "Without teeth inside mouth it's possible to swallow larger food at once, but gives no extra damage whatsoever." +
                                  "\n\nBites last 1.5sec.";
                    break;
                case ActiveThing.MouthType.Teeth:
                    Damage.title = "Attack bonus: Teeth";
                    Damage.text = "Very effective against no protection by dealing addiional +30% damage." +
                                  "\n\nBites last 3sec.";
                    break;
                case ActiveThing.MouthType.Beak:
                    Damage.title = "Attack bonus: Beak / Crush";
                    Damage.text = "Very effective against thick plate protection by dealing addiional +30% damage." +
                                  "\n\nBites last 1sec.";
                    break;
                default:
                    break;
            }

            // The large preview is built like the carousel models: the first child is copied, the
            // same components are removed, and it is placed at scale 8 with a yaw of 40. Its
            // colliders are left enabled.
            var targetModel = Instantiate(l.transform.GetChild(0).gameObject);
            var removeComponentsList = new List<MonoBehaviour>();
            removeComponentsList.AddRange(targetModel.GetComponentsInChildren<FollowTargetRotation>());
            removeComponentsList.AddRange(targetModel.GetComponentsInChildren<FollowTargetRotation2>());
            removeComponentsList.AddRange(targetModel.GetComponentsInChildren<FollowTargetRotation3>());

            foreach (var component in removeComponentsList)
            {
                Destroy(component);
            }
            targetModel.transform.parent      = ModelRoot.transform;
            targetModel.transform.localScale  = Vector3.one * 8;
            targetModel.transform.localPosition = Vector3.zero
                                                  +
                                                  l.transform.GetChild(0).localPosition;
            targetModel.transform.localEulerAngles = new Vector3(0, 40f, 0);
            if (l is Placoderm)
            {
                targetModel.transform.localPosition += new Vector3(4f, 0, 0);
            }
            if (l is Titanichtys)
            {
                targetModel.transform.localEulerAngles = new Vector3(0, 121f, 0);
            }
            if (l is MantisShrimp)
            {
                targetModel.transform.localPosition += new Vector3(0, 2, 0);
                targetModel.transform.localEulerAngles = new Vector3(0, 180f, 0);
            }
            if (l is CuttleFish)
            {
                targetModel.transform.localPosition += new Vector3(0, 2, 0);
                targetModel.transform.localEulerAngles = new Vector3(0, 221f, 0);
            }
            // This branch reads the "Idle" state without a null check, so any Crab model must have
            // an Idle clip.
            if (l is Crab)
            {
                targetModel.transform.localPosition    += new Vector3(0, 2, 0);
                targetModel.transform.localEulerAngles =  new Vector3(0, 180f, 0);
                targetModel.transform.localScale       =  Vector3.one * 3;
                targetModel.GetComponent<Animation>()["Idle"].speed =  1f / Time.timeScale;
                if (targetModel.GetComponent<Animation>()["Drink"] != null)
                {
                    targetModel.GetComponent<Animation>()["Drink"].speed = 1f / Time.timeScale;
                }
            }

            if (l is ColosalCrab)
            {
                targetModel.transform.localScale       = Vector3.one * 3.3f;
                targetModel.transform.localEulerAngles = new Vector3(0, 151.06f, 0);
                targetModel.transform.localPosition = -Vector3.up * 1;
            }

            if (l is Megalograptus)
            {
                targetModel.transform.localScale       = Vector3.one * 8.5f;
                targetModel.transform.localEulerAngles = new Vector3(0, 151.06f, 0);
            }

            if (l is Squid)
            {
                targetModel.transform.localScale       = Vector3.one * 3.3f;
                targetModel.GetComponent<Animation>().Play("SwimBackward");
                targetModel.GetComponent<Animation>()["SwimBackward"].speed = 1f / Time.timeScale;
            }

            // This is an else-if chain, so only the first matching type chooses the clip to play.
            // A Fish that matches none of the earlier types swims.
            if (l is Pliosaurus || l is Mosasaurus)
            {
                targetModel.transform.localPosition    = Vector3.up;
                targetModel.transform.localEulerAngles = new Vector3(9, 148, 0);
                targetModel.GetComponent<Animation>().Play("Idle");
            }
            else if (l is MarineLizardWalkable)
            {
                targetModel.GetComponent<Animation>().Play("Swim-Idle");
                targetModel.GetComponent<Animation>()["Swim-Idle"].speed = 1f / Time.timeScale;
                targetModel.transform.localScale       = Vector3.one * 12;
                targetModel.transform.localPosition    = new Vector3(4.8f, 0f, 0);
                targetModel.transform.localEulerAngles = new Vector3(15, 140.06f, 0);
            }
            else if (l is Fish)
            {
                targetModel.GetComponent<Animation>().Play("Swim");
                targetModel.GetComponent<Animation>()["Swim"].speed = 1f / Time.timeScale;
            }
            foreach (var transform in targetModel.GetComponentsInChildren<Transform>(true))
            {
                transform.gameObject.layer = exampleButton.gameObject.layer;
            }

            foreach (var lodGroup in targetModel.GetComponentsInChildren<LODGroup>(true))
            {
                var trans = lodGroup.transform.GetChild(0);
                trans.parent              = lodGroup.transform.parent;
                trans.transform.localPosition = Vector3.zero;
                trans.transform.localScale    = Vector3.one;
                Destroy(lodGroup.gameObject);
            }
            // A locked creature or skin gets the locked material on every renderer of its preview.
            if (!isUnlockedViaSteam)
            {
                foreach (var r in targetModel.GetComponentsInChildren<Renderer>())
                {
                    r.material = LockedMaterial;
                }
            }

            // The spawn toggles get the shown object's name, which is the skin's name while a skin
            // is selected.
            AllowBotSpawn.ChangeSprite(l.name);
            AllowPlayerSpawn.ChangeSprite(l.name);
        }
        /// <summary>
        /// Tries to spawn the player as the selected creature. It checks achievements, price and
        /// CanBeSelected for the base creature in Buttons, not for a selected skin.
        /// </summary>
        private void SPAWN()
        {
            var l = Buttons[Selected].ThisLivingEntity;
            var achievementComponent = l.GetComponents<RequiresAchievement>();
            var isUnlockedViaSteam = true;
            int index;
            if (achievementComponent.Length > 0)
            {
                for (index = 0; index < achievementComponent.Length; index++)
                {
                    if (!SteamStatsAndAchievements.IsAchieved(achievementComponent[index].Achievement))
                    {
                        isUnlockedViaSteam = false;
                        break;
                    }
                }
            }
            // Offline, Cost is compared to Amount. Online, the server settings' price is compared
            // instead, and a name without an entry cannot be bought. In Survival mode,
            // SurivivalCost against SurvivalAmount replaces both.
            var     buyable  = l.Cost <= PlayerCurrency.Amount;
            if (CustomNetworkManager.IsServer || CustomNetworkManager.IsClient)
            {
                buyable = CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled.ContainsKey(l.name) &&  CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled[l.name].Price <= PlayerCurrency.Amount;
            } 
            
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Survival)
            {
                buyable = l.SurivivalCost <= PlayerCurrency.SurvivalAmount;
            }
            if (buyable && CanBeSelected(l))
            {
                if (isUnlockedViaSteam)
                {
                    // The choice is stored in static fields, where other code can read it. SkinId
                    // -1 means the base creature.
                    FishSelectButton.SkinId = SelectedSkin;
                    FishSelectButton.CurrentlySelectedLivingEntity = l;
                    SpectateButton.IsSpectating = false;
                    PlaytimeMenu.Instance.Turn(true);
                    // The current creature, if any, takes 1000000 normal damage from itself. After
                    // that the player controller component is destroyed.
                    if (PlayerController.Instance != null)
                    {
                        if (PlayerController.Instance.CurrentLivingEntity != null)
                            PlayerController.Instance.CurrentLivingEntity.TakeDamage(1000000, PlayerController.Instance.CurrentLivingEntity, LivingEntity.DamageType.Normal);
                        Destroy(PlayerController.Instance);
                    }
                }
            }
            // The click sound plays whether or not a spawn happened.
            Audiomanager.Instance.PlaySoundEffect("Click_Play", 1f);
        }
    }
}
