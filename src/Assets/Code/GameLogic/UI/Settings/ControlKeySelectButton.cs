/*
 * Lets the player rebind one control key by clicking the button and then pressing a key. The
 * static _inselect keeps one button listening at a time. Click deselects the listening button and
 * selects this one, or cancels if this one was already listening. Select starts TakeNextKey, which
 * polls every KeyCode each frame and stores the first key pressed through Controls. It then calls
 * Deselect, which stops any running poll and writes the bound key's name into Label.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Code.UI.Settings;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    public class ControlKeySelectButton : MonoBehaviour
    {
        private static ControlKeySelectButton _inselect;

        public tk2dTextMesh Label;

        private tk2dUIItem Item;

        [SerializeField]
        private Controls.Setting _setting;

        public int Value
        {
            get { return Controls.Instance.Get(this._setting); }
            set { Controls.Instance.Set(this._setting, (KeyCode)value); }
        }

        private void OnEnable()
        {
            // Relabeling with the current binding clears any "*press key*" text left from before
            // the button was disabled.
            this.Deselect();
            this.GetComponent<tk2dUIItem>().OnClick += this.Click;
        }

        private void OnDisable()
        {
            this.GetComponent<tk2dUIItem>().OnClick -= this.Click;
        }

        /// <summary>
        /// Deselect on the previous button does not clear _inselect, so the comparison below still
        /// knows which button was listening.
        /// </summary>
        private void Click()
        {
            if (_inselect != null)
                _inselect.Deselect();
            if (_inselect != this)
                this.Select();
            else
                _inselect = null;
        }

        Coroutine _current;

        private void Select()
        {
            _inselect = this;
            Label.text = "*press key*";
            _current = StartCoroutine(TakeNextKey());
        }

        /// <summary>
        /// Binds the next key pressed, from the frame after the click that selected the button.
        /// </summary>
        private IEnumerator TakeNextKey()
        {
            KeyCode key = KeyCode.None;
            while (key == KeyCode.None)
            {
                yield return null;
                // FirstOrDefault yields KeyCode.None, the enum default, when nothing was pressed
                // this frame, and that keeps the loop going. If several keys go down in one frame,
                // the one lowest in KeyCode value order wins.
                key = Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>().FirstOrDefault(Input.GetKeyDown);
            }
            // _current is cleared before Deselect, so Deselect does not stop the coroutine that is
            // calling it.
            _current = null;
            _inselect = null;
            Value = (int)key;
            Deselect();
        }

        private void Deselect()
        {
            if (_current != null)
                StopCoroutine(_current);
            if (Value == (int)KeyCode.Mouse0)
            {
                Label.text = "Left Mouse Button";
            }
            else if (Value == (int)KeyCode.Mouse1)
            {
                Label.text = "Right Mouse Button";
            }
            else if (Value == (int)KeyCode.Mouse2)
            {
                Label.text = "Middle Mouse Button";
            }
            else if (Value == (int)KeyCode.LeftShift)
            {
                Label.text = "Left Shift";
            }
            else if (Value == (int)KeyCode.RightShift)
            {
                Label.text = "Right Shift";
            }
            else if (Value == (int)KeyCode.Escape)
            {
                Label.text = "Esc";
            }
            else
            {
                // Other keys show their KeyCode name; for example, KeyCode.Space shows "Space".
                Label.text = "" + (KeyCode)Value;
            }
        }
    }
}
