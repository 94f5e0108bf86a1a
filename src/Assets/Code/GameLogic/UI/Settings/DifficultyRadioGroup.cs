/*
 * Keeps the radio selection on the button whose GameObject name equals the name of
 * Gameplay.Instance.Difficulty, such as "Normal". It also sets the difficulty from the chosen
 * button's name.
 */
using UnityEngine;
using Assets.Code.Libaries.Generic;

namespace Assets.Code.GameLogic.UI.Settings
{
    public class DifficultyRadioGroup : RadioButtonGroup
    {
        protected override void Start()
        {
            base.Start();
            this.Selected = this.Buttons.Find(button => button.name == Gameplay.Instance.Difficulty.ToString());
            this.OnChange += s => Gameplay.Instance.Difficulty = EnumHelper.FromString<Gameplay.Difficult>(s);
        }

        private void FixedUpdate()
        {
            // This re-syncs every physics step, so changes made elsewhere, for example by
            // DifficultyButton, show here too.
            this.Selected = this.Buttons.Find(button => button.name == Gameplay.Instance.Difficulty.ToString());
        }
    }
}
