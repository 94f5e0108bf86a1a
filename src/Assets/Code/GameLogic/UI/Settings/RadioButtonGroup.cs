using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    /// <summary>
    /// Keeps one of its child RadioButtons checked; a click on one raises OnChange with that
    /// button's name.
    /// </summary>
    public class RadioButtonGroup : MonoBehaviour
    {
        /// <summary>
        /// Filled by the buttons themselves in their Awake.
        /// </summary>
        public List<RadioButton> Buttons = new List<RadioButton>();

        private RadioButton _selected;

        public event Action<string> OnChange;

        /// <summary>
        /// Setting it checks that button and unchecks all others (null unchecks all); it does not
        /// raise OnChange.
        /// </summary>
        public RadioButton Selected
        {
            get { return this._selected; }
            set
            {
                this._selected = value;
                foreach (RadioButton button in this.Buttons)
                {
                    if (button == value)
                        button.Check();
                    else
                        button.UnCheck();
                }
            }
        }

        /// <summary>
        /// Selects the button and raises OnChange with its name, even when it was already selected.
        /// </summary>
        public void ClickedOn(RadioButton button)
        {
            this.Selected = button;
            if (this.OnChange != null)
                this.OnChange(button.name);
        }

        /// <summary>
        /// Every button has registered by now; shows the current selection on them.
        /// </summary>
        protected virtual void Start()
        {
            this.Selected = this._selected;
        }
    }
}
