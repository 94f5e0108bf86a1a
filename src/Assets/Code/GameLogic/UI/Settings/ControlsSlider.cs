/*
 * Binds a horizontal knob to Controls.Instance.MouseIntensity or CameraDynamics, chosen by
 * setting. The knob's local x maps linearly to 0..1, and 1 sits at dimensions.x * scale.x / 20 of
 * the background. Start places the knob from the saved value. Each LateUpdate reads the knob back,
 * clamps the value, snaps the knob into range and updates the percent label.
 */
using Assets.Code.UI.Settings;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    public class ControlsSlider : MonoBehaviour
    {
        public enum Setting
        {
            MouseIntensity,
            CameraDynamics
        }

        public tk2dSlicedSprite background;
        public tk2dSlicedSprite Slider;
        public tk2dTextMesh TextMesh;
        public Setting setting;

        /// <summary>
        /// Puts the knob at the saved value of its setting.
        /// </summary>
        private void Start()
        {
            this.Slider.transform.localPosition = new Vector3(this.background.dimensions.x * this.background.scale.x / 20 * (this.setting == Setting.MouseIntensity ? Controls.Instance.MouseIntensity : Controls.Instance.CameraDynamics), 0, 0);
        }

        /// <summary>
        /// LateUpdate runs after every Update of the frame, so a knob move made in any Update is
        /// read in the same frame.
        /// </summary>
        private void LateUpdate()
        {
            switch (this.setting)
            {
                case Setting.MouseIntensity:
                    // Example: a background 400 wide at scale 1 gives a full range of 20. A knob
                    // at x 10 reads 0.5, and a knob at x 25 is clamped to 1 and moved back to 20.
                    Controls.Instance.MouseIntensity = this.Slider.transform.localPosition.x / (this.background.dimensions.x * this.background.scale.x / 20);
                    Controls.Instance.MouseIntensity = Mathf.Clamp01(Controls.Instance.MouseIntensity);
                    this.Slider.transform.localPosition = new Vector3(this.background.dimensions.x * this.background.scale.x / 20 * Controls.Instance.MouseIntensity, 0, 0);
                    this.TextMesh.text = (int)(Controls.Instance.MouseIntensity * 100) + "%";
                    break;
                case Setting.CameraDynamics:
                    Controls.Instance.CameraDynamics = this.Slider.transform.localPosition.x / (this.background.dimensions.x * this.background.scale.x / 20); 
                    Controls.Instance.CameraDynamics = Mathf.Clamp01(Controls.Instance.CameraDynamics);
                    this.Slider.transform.localPosition = new Vector3(this.background.dimensions.x * this.background.scale.x / 20 * Controls.Instance.CameraDynamics, 0, 0);
                    // Camera dynamics shows as 25% to 75%: 0 gives 25%, 0.5 gives 50% and 1 gives
                    // 75%. The int cast truncates.
                    this.TextMesh.text = (int)(25 + Controls.Instance.CameraDynamics * 50) + "%";
                    break;
            }
        }
    }
}
