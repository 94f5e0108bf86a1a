using UnityEngine;

namespace Assets.Code.GameLogic.UI.Server
{
    /// <summary>
    /// The in-game button that opens the server settings. It hides itself when it first wakes and
    /// is shown only once this game hosts a server.
    /// </summary>
    public class ServerSettingsButton : MonoBehaviour
    {
        /// <summary>
        /// Stays set while the button is hidden, so callers can show it again.
        /// </summary>
        public static ServerSettingsButton Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if (Instance == this)
                Instance = null;
        }
    }
}
