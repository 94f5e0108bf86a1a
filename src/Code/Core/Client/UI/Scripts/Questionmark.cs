using Assets.Code.GameLogic.UI.Dialogues;
using UnityEngine;

namespace Code.Core.Client.UI.Scripts
{
    /// <summary>
    /// A "?" beside a stat: a click shows its title and text in a dialogue. Disabled, it does
    /// nothing.
    /// </summary>
    public class Questionmark : MonoBehaviour
    {
        public string title;
        public string text;

        /// <summary>
        /// Icon of what is explained, kept with the text.
        /// </summary>
        public Texture2D icon;

        private void Start()
        {
            GetComponent<tk2dUIItem>().OnClick += () =>
            {
                if (isActiveAndEnabled)
                    TutorialDialogue.ShowTutorial(this.title, this.text);
            };
        }
    }
}
