using Assets.Code.GameLogic.UI.Dialogues;
using Assets.Code.Generic;
using Assets.Code.Maps;
using Assets.Code.UI.Settings;
using UnityEngine;

namespace Assets.Code.Scenarios.Tutorial
{
    /// <summary>
    /// How far the player got through the tutorial, kept in PlayerPrefs: a step counts as seen
    /// once its dialogue is closed, and the tutorial is completed when every step was seen.
    /// </summary>
    public static class TutorialState
    {
        private const string StepKey = "Tutorial/Step";

        private static int Step
        {
            get { return PlayerPrefs.GetInt(StepKey); }
            set
            {
                PlayerPrefs.SetInt(StepKey, value);
                PlayerPrefs.Save();
            }
        }

        public static bool Completed
        {
            get { return Step >= StepCount; }
        }

        private const int StepCount = 4;

        /// <summary>
        /// Shows the first step not yet seen; closing it saves the progress and, while a map is
        /// still loaded, shows the next one. Does nothing once the tutorial is completed.
        /// </summary>
        public static void ContinueTutorial()
        {
            if (Completed)
                return;
            int step = Step;
            Dialogue dialogue = TutorialDialogue.ShowTutorial(Title(step), Text(step));
            dialogue.OnClose = () =>
            {
                if (Step <= step)
                    Step = step + 1;
                if (Map.Instance != null)
                    ContinueTutorial();
            };
        }

        private static string Title(int step)
        {
            switch (step)
            {
                case 0: return "Welcome";
                case 1: return "Swimming";
                case 2: return "Eating";
                default: return "Fighting";
            }
        }

        private static string Text(int step)
        {
            switch (step)
            {
                case 0:
                    return "You are a small creature of the sea. Eat, grow and survive.\n\nPress Space to go on.";
                case 1:
                    return "Hold " + Key(Controls.Setting.Forward) + " to swim forward and " + Key(Controls.Setting.Backward)
                        + " to swim back; steer with the mouse.\nHold " + Key(Controls.Setting.Sprint) + " to sprint.";
                case 2:
                    return "Hold " + Key(Controls.Setting.Action0) + " to eat food and smaller creatures.\n"
                        + "Eating gives experience: each level makes you bigger and stronger.";
                default:
                    return "Hold " + Key(Controls.Setting.Action1) + " to bite.\nPress " + Key(Controls.Setting.Action2)
                        + " to use your creature's active ability whenever it has recharged.";
            }
        }

        /// <summary>
        /// The key the player bound to the setting.
        /// </summary>
        private static string Key(Controls.Setting setting)
        {
            return Monosingleton<Controls>.Exists
                ? ((KeyCode)Controls.Instance.Get(setting)).ToString()
                : setting.ToString();
        }
    }
}
