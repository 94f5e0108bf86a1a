/*
 * Loads the single-player scene through the loading screen. Once it is loaded, it removes the UI
 * camera's audio listener and, when StartTutorial is set, continues the tutorial.
 */
using Assets.Code.Generic;
using Assets.Code.Scenarios.Tutorial;
using UnityEngine;
using Assets.Code.UI;

namespace Assets.Code.GameLogic.UI.Extensions
{
    public class NewGameClick : MonoBehaviour
    {
        public bool StartTutorial;
        /// <summary>
        /// Static, so every instance shares one scene name.
        /// </summary>
        public static string SinglePlayerScenename = "River map";

        void StartGame()
        {
            LoadingScreen.Load(SinglePlayerScenename, () =>
            {
                if (UICamera.Instance.GetComponent<AudioListener>() != null)
                {
                    Destroy(UICamera.Instance.GetComponent<AudioListener>());
                }
                if (StartTutorial)
                {
                    TutorialState.ContinueTutorial();
                }
            });
        }
    }
}
