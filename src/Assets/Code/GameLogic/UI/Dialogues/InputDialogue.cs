/*
 * Shows a prompt with a text field, and on Return hands the text of inputLabel to the callback
 * given to Popup, then closes.
 */
using System;
using Assets.Code.UI;
using UnityEngine;


namespace Assets.Code.GameLogic.UI.Dialogues
{
    public class InputDialogue : Dialogue
    {
        [SerializeField] private tk2dTextMesh inputLabel;
        public tk2dUITextInput input;

        private event Action<string> OnFinish;

        public static InputDialogue Popup(string label, Action<string> onfinish)
        {
            var dialog =
                ((GameObject)Instantiate(Resources.Load("UI/Dialogues/InputDialogue"))).GetComponent<InputDialogue>();
            dialog.OnFinish = onfinish;
            dialog.label.text = label;
            dialog.input.SetFocus();
            return dialog;
        }

        void Finish()
        {
            // Popup's onfinish is invoked directly, so passing null makes Return throw.
            OnFinish(inputLabel.text);
            Close();
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                Finish();
            }
        }
    }
}
