/*
 * Main menu behaviour that shows the configured game version in a label and, every frame, unlocks
 * and shows the mouse cursor.
 */
using UnityEngine;
using Assets.Code.GameLogic.UI.Settings;

namespace Assets.Code.GameLogic.UI {
    public class MainMenu : MonoBehaviour {

        public tk2dTextMesh VersionLabel;

        // Use this for initialization
        void Start () {
            VersionLabel.text = "early access - v. " + AutoSerializedAsset<GameConfig>.Asset.Version;
        }

        void Update()
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

    }
}
