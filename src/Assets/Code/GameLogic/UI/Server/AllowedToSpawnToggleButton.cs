using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Server
{
    /// <summary>
    /// Shows, and on a press flips, whether bots or players may spawn as a creature on the hosted
    /// server. It flips on press, so OnRelease handlers of the same item already see the new value.
    /// </summary>
    public class AllowedToSpawnToggleButton : MonoBehaviour
    {
        private const string AllowedSprite = "toggle_on";
        private const string ForbiddenSprite = "toggle_off";

        /// <summary>
        /// True: the button is about AllowBotSpawn; false: about AllowPlayerSpawn.
        /// </summary>
        public bool Bots;

        private string _creature;

        private void Awake()
        {
            tk2dUIItem item = GetComponent<tk2dUIItem>();
            if (item != null)
                item.OnDown += this.Toggle;
        }

        /// <summary>
        /// Shows the permission of the named creature (or skin) and makes it the one a press flips.
        /// </summary>
        public void ChangeSprite(string creature)
        {
            this._creature = creature;
            ServerSettingsMessage.FishSetting setting = this.Setting(false);
            bool allowed = setting != null && (this.Bots ? setting.AllowBotSpawn : setting.AllowPlayerSpawn);
            GetComponent<tk2dSprite>().SetSprite(allowed ? AllowedSprite : ForbiddenSprite);
        }

        /// <summary>
        /// Only the host's working copy of the rules (ChangedServerSettings) is edited; the rules
        /// in force come from it once the host applies them.
        /// </summary>
        private void Toggle()
        {
            ServerSettingsMessage.FishSetting setting = this.Setting(true);
            if (setting == null)
                return;
            if (this.Bots)
                setting.AllowBotSpawn = !setting.AllowBotSpawn;
            else
                setting.AllowPlayerSpawn = !setting.AllowPlayerSpawn;
            this.ChangeSprite(this._creature);
        }

        /// <summary>
        /// The creature's entry in the host's working copy, else (unless editing) in the rules in
        /// force; null where neither lists it.
        /// </summary>
        private ServerSettingsMessage.FishSetting Setting(bool editing)
        {
            if (this._creature == null || CustomNetworkManager.Instance == null)
                return null;
            Dictionary<string, ServerSettingsMessage.FishSetting> changed = CustomNetworkManager.Instance.ChangedServerSettings.FishSpawnsEnabled;
            if (changed.ContainsKey(this._creature))
                return changed[this._creature];
            if (editing)
                return null;
            Dictionary<string, ServerSettingsMessage.FishSetting> loaded = CustomNetworkManager.Instance.LoadedServerSettings.FishSpawnsEnabled;
            return loaded.ContainsKey(this._creature) ? loaded[this._creature] : null;
        }
    }
}
