using Assets.Code.GameLogic.UI.Dialogues.Chat;
using Assets.Code.UI.Extensions;
using Assets.Code.UI.Settings;
using UnityEngine;

namespace Assets.Code.UI
{
    /// <summary>
    /// In-game menu panel (creature select, spectate, resume), opened and closed by the Menu key.
    /// While it is open the player's input is not read; offline it also pauses a living creature's
    /// game.
    /// </summary>
    public class PlaytimeMenu : MonoBehaviour
    {
        public static PlaytimeMenu Instance;

        /// <summary>
        /// True while playing (menu closed), false while the menu is open.
        /// </summary>
        public static bool STATE;

        public GameObject Menu;

        private bool _paused;

        private float _timeScale = 1f;

        private void Awake()
        {
            Instance = this;
            // Without a creature to play the menu starts open, so one can be chosen.
            Turn(PlayerController.Instance != null);
        }

        private void Update()
        {
            // Keys typed into the chat do not toggle the menu.
            if (ChatInterfaces.Active)
            {
                return;
            }
            // Return opens the chat while playing online.
            if (STATE && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && ChatInterfaces.ToggledFrame != Time.frameCount
                && (CustomNetworkManager.IsServer || CustomNetworkManager.IsClient))
            {
                ChatInterfaces.Instance.gameObject.SetActive(true);
                return;
            }
            if (Input.GetKeyDown((KeyCode)Controls.Instance.Get(Controls.Setting.Menu)))
            {
                Turn(!STATE);
            }
        }

        /// <summary>
        /// Turns play on (menu closed, true) or off (menu open, false). Play turned on while
        /// spectating puts the spectator camera on the main camera.
        /// </summary>
        public void Turn(bool play)
        {
            STATE = play;
            Menu.SetActive(!play);
            Cursor.visible = !play;
            if (!play)
            {
                Cursor.lockState = CursorLockMode.None;
            }

            var online = CustomNetworkManager.Instance != null && (CustomNetworkManager.IsServer || CustomNetworkManager.IsClient);
            if (!play && !_paused && !online && PlayerController.Instance != null)
            {
                // The scale in use (e.g. the spectator's slow motion) is restored on resume.
                _timeScale = Time.timeScale;
                Time.timeScale = 0;
                _paused = true;
            }
            else if (play && _paused)
            {
                Time.timeScale = _timeScale;
                _paused = false;
            }

            // Play turned on from the creature select (not spectating) spawns the chosen creature.
            if (play && !SpectateButton.IsSpectating)
            {
                StartCoroutine(FishSelectButton.SpawnSelected());
            }

            // SpectateController removes itself once spectating ends.
            if (play && SpectateButton.IsSpectating && Camera.main != null && Camera.main.GetComponent<SpectateController>() == null)
            {
                Camera.main.gameObject.AddComponent<SpectateController>();
            }
        }

        private void OnDestroy()
        {
            // Leaving the game scene never leaves the game paused.
            if (_paused)
            {
                Time.timeScale = _timeScale;
            }
        }
    }
}
