/*
 * A radio button for the crab madness mode, kept off Easy difficulty and off every map except two.
 * Clicking it sets the difficulty to Normal and moves the single-player scene to "Alpha map"
 * unless it is already one of the two maps. It then selects itself in the parent group. While the
 * mode is Crab_madness, Update hands the selection to AlternativeButton as soon as the difficulty
 * turns Easy or the scene leaves those maps.
 */
using Assets.Code.GameLogic.UI.Extensions;
using UnityEngine;
using Assets.Code.GameLogic.UI.Settings;

namespace Assets.Code.GameLogic.UI.Settings
{
    public class CrabMadnessRadioButton : RadioButton
    {
        private RadioButtonGroup Group;

        public RadioButton AlternativeButton;

        /// <summary>
        /// The checked state shows by scaling the _on object to full size or to zero, not by
        /// activating or deactivating it.
        /// </summary>
        public override void Check()
        {
            this._on.transform.localScale = Vector3.one;
        }
        public override void UnCheck()
        {
            this._on.transform.localScale = Vector3.zero;
        }

        private void Update()
        {
            if (Gameplay.Instance.GameMode == Gameplay.Mode.Crab_madness)
            {
                if (Gameplay.Instance.Difficulty == Gameplay.Difficult.Easy
                    || (NewGameClick.SinglePlayerScenename != "Alpha map" && NewGameClick.SinglePlayerScenename != "Great map"))
                {
                    this.Group.ClickedOn(this.AlternativeButton);
                }
            }
        }

        private void Awake()
        {
            // Awake runs before any Start in the scene, so the group's Buttons list already holds
            // this button when Start code reads it.
            this.Group = base.transform.parent.GetComponent<RadioButtonGroup>();
            this.Group.Buttons.Add(this);
            this.UnCheck();
            this.GetComponent<tk2dUIItem>().OnClick += () =>
            {
                Gameplay.Instance.Difficulty = Gameplay.Difficult.Normal;
                if ((NewGameClick.SinglePlayerScenename != "Alpha map" && NewGameClick.SinglePlayerScenename != "Great map"))
                {
                    NewGameClick.SinglePlayerScenename = "Alpha map";
                }
                if (Gameplay.Instance.Difficulty >= Gameplay.Difficult.Normal)
                    if ((NewGameClick.SinglePlayerScenename == "Alpha map" || NewGameClick.SinglePlayerScenename == "Great map"))
                    {
                        this.Group.ClickedOn(this);
                    }
            };
        }

        private void OnEnable()
        {
        }
    }
}
