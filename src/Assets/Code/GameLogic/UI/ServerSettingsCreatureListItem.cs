/*
 * Shows and edits one creature's spawn setting on the server settings screen. Assigning Entity
 * creates a default entry under the entity's name in
 * CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled if there is none, clamps
 * the entry and fills the labels. Start wires the six minus/plus buttons: pressing one sets
 * isPressed and the button kind, and releasing clears isPressed. While a button is held, Update
 * steps the matching field at a rising rate and calls UpdateLabels after each step, so every step
 * is clamped at once. Entity must be set before Start runs, because Start reads the entry by the
 * entity's name.
 */
using Assets.Code.GameLogic.Things;
using Assets.Code.GameLogic.Things.Crabs;
using Assets.Code.GameLogic.UI.Server;
using Assets.Code.Things.SpecialFishes;
using UnityEngine;

namespace Assets.Code.GameLogic.UI
{
    public class ServerSettingsCreatureListItem : MonoBehaviour
    {
        public tk2dTextMesh Name, MinCount, MaxCount, Price;

        public AllowedToSpawnToggleButton AllowPlayers, AllowBots;

        public tk2dUIItem MinMinus, MinPlus;

        public tk2dUIItem MaxMinus, MaxPlus;

        public tk2dUIItem PriceMinus, PricePlus;

        /// <summary>
        /// This is the repeat rate while a button is held. It grows by 3 for each second of holding
        /// and goes back to 0 on release.
        /// </summary>
        private float Intensity;

        private LivingEntity _entity;

        /// <summary>
        /// All six buttons share this flag: any OnDown sets it and any OnRelease clears it, so only
        /// one held button is tracked.
        /// </summary>
        private bool isPressed = false;

        enum pressButtonType { minMinus, minPlus, maxMinus, maxPlus, priceMinus, pricePlus };

        /// <summary>
        /// This is the field that Update steps while isPressed is true; the last OnDown decides it.
        /// </summary>
        private pressButtonType currentPressButtonType;

        public LivingEntity Entity
        {
            get
            {
                return this._entity;
            }
            set
            {
                // Assigning refreshes the labels at once, which also creates the entity's default
                // entry that Start and Update read.
                this._entity = value;
                this.UpdateLabels();
            }
        }

        private void UpdateLabels()
        {
            if (this._entity == null)
                throw new System.Exception("Null entity");
            // These are the defaults for a creature seen for the first time. Only Crab and Blue
            // may spawn as bots. Players may spawn playable creatures and crabs, but never Turtle.
            // MinCount is half of rarity, truncated, so rarity 7 gives 3. MaxCount is rarity and
            // Price is the entity's Cost.
            if (!CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled.ContainsKey(this._entity.name))
                CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled.Add(this._entity.name, new ServerSettingsMessage.FishSetting() { AllowBotSpawn = this._entity is Crab || this._entity is Blue, AllowPlayerSpawn = (this._entity.IsPlayable || this._entity is Crab) && !(this._entity is Turtle), MinCount = (int)(this._entity.rarity * 0.5f), MaxCount = this._entity.rarity, Price = this._entity.Cost });
            var setting = CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled[this._entity.name];
            // MinCount is clamped against the old MaxCount first. MaxCount is then kept at least
            // one above MinCount when players may spawn, and at most 200. Example with players
            // allowed: Min 6 and Max 5 become Min 5, then Max 6, so pressing min-plus at the limit
            // raises MaxCount instead.
            setting.MinCount = Mathf.Clamp(setting.MinCount, 0, setting.MaxCount);
            setting.MaxCount = Mathf.Clamp(setting.MaxCount, setting.MinCount + (setting.AllowPlayerSpawn ? 1 : 0), 200);
            setting.Price = Mathf.Clamp(setting.Price, 0, 65535);
            this.Name.text = this._entity.name;
            this.AllowPlayers.ChangeSprite(this._entity.name);
            this.AllowBots.ChangeSprite(this._entity.name);
            this.Price.text = setting.Price.ToString();
            this.MaxCount.text = setting.MaxCount.ToString();
            // When bots may not spawn, the minimum shows as "/". The stored MinCount is kept and
            // is still clamped.
            this.MinCount.text = setting.AllowBotSpawn ? setting.MinCount.ToString() : "/";
        }

        private void Update()
        {
            if (this.isPressed)
            {
                var setting = CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled[this._entity.name];
                // Holding builds up Intensity, which is added to TimeDown, and each whole unit
                // above 1 makes one step. At 60 fps Intensity grows by 0.05 a frame. The first
                // frame gives TimeDown 1.05, so one step happens at once, and about five more
                // frames pass before the next step. Once Intensity passes 1, there is at least one
                // step every frame.
                Intensity += Time.deltaTime * 3f;
                TimeDown += Intensity;
                while (TimeDown > 1)
                {
                    TimeDown--;
                    switch (currentPressButtonType)
                    {
                        case (pressButtonType.minMinus):
                            {
                                setting.MinCount--;
                                break;
                            }
                        case (pressButtonType.minPlus):
                            {
                                setting.MinCount++;
                                break;
                            }
                        case (pressButtonType.maxMinus):
                            {
                                setting.MaxCount--;
                                break;
                            }
                        case (pressButtonType.maxPlus):
                            {
                                setting.MaxCount++;
                                break;
                            }
                        case (pressButtonType.priceMinus):
                            {
                                setting.Price--;
                                break;
                            }
                        case (pressButtonType.pricePlus):
                            {
                                setting.Price++;
                                break;
                            }
                        default:
                            break;
                    }
                    UpdateLabels();
                }
            }
            else
            {
                // Releasing resets the ramp. A TimeDown of 1 makes the first frame of the next
                // press step at once.
                this.Intensity = 0;
                this.TimeDown = 1;
            }
        }

        private float TimeDown = 1;

        private void Start()
        {
            // A click on the bots toggle can change AllowBotSpawn, so the labels are refreshed on
            // release to switch MinCount between the number and "/".
            this.AllowBots.GetComponent<tk2dUIItem>().OnRelease += new System.Action(this.UpdateLabels);
            var setting = CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled[this._entity.name];
            // Each minus/plus button only sets the shared press state on down and clears it on
            // release; the stepping happens in Update.
            this.MinMinus.OnRelease += () => { this.isPressed = false; };
            this.MinMinus.OnDown += () =>
            {
                this.isPressed = true;
                this.currentPressButtonType = pressButtonType.minMinus;
            };
            this.MinPlus.OnRelease += () => { this.isPressed = false; };
            this.MinPlus.OnDown += () =>
            {
                this.isPressed = true;
                this.currentPressButtonType = pressButtonType.minPlus;
            };
            this.MaxMinus.OnRelease += () => { this.isPressed = false; };
            this.MaxMinus.OnDown += () =>
            {
                this.isPressed = true;
                this.currentPressButtonType = pressButtonType.maxMinus;
            };
            this.MaxPlus.OnRelease += () => { this.isPressed = false; };
            this.MaxPlus.OnDown += () =>
            {
                this.isPressed = true;
                this.currentPressButtonType = pressButtonType.maxPlus;
            };
            this.PriceMinus.OnRelease += () => { this.isPressed = false; };
            this.PriceMinus.OnDown += () =>
            {
                this.isPressed = true;
                this.currentPressButtonType = pressButtonType.priceMinus;
            };
            this.PricePlus.OnRelease += () => { this.isPressed = false; };
            this.PricePlus.OnDown += () =>
            {
                this.isPressed = true;
                this.currentPressButtonType = pressButtonType.pricePlus;
            };
        }
    }
}
