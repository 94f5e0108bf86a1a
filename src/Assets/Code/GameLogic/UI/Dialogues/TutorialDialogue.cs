/*
 * Shows a tutorial with a title and text and closes on Space. When destroyed, it restores the
 * Time.timeScale it saw at start.
 */
using Assets.Code.UI;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Dialogues
{
    public class TutorialDialogue : Dialogue
    {
        public tk2dTextMesh Title;

        public static Dialogue ShowTutorial(string title, string text)
        {
            var dialog = (Instantiate(Resources.Load("UI/Dialogues/TutorialDialogue")) as GameObject).GetComponent<TutorialDialogue>();
            dialog.Title.text = title;
            dialog.label.text = text;

            return dialog;
        }

        private float OriginalTime;

        /// <summary>
        /// Overrides the base Start, so this dialogue skips the grow-in easing; the saved scale is
        /// whatever was in effect on its first frame.
        /// </summary>
        protected override void Start()
        {
            OriginalTime = Time.timeScale;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                Close();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Time.timeScale = OriginalTime;
        }

    }
}
