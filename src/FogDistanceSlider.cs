/*
 * Binds a horizontal knob to Graphics.FogDistance the same way ControlsSlider does, with 1 at
 * dimensions.x * scale.x / 20. The Graphics alias picks the settings class over
 * UnityEngine.Graphics.
 */
using UnityEngine;
using Assets.Code.GameLogic.UI.Settings;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;

public class FogDistanceSlider : MonoBehaviour
{
    public tk2dSlicedSprite background;
    public tk2dSlicedSprite Slider;
    public tk2dTextMesh TextMesh;

    private void Start()
    {
        this.Slider.transform.localPosition = new Vector3(this.background.dimensions.x * this.background.scale.x / 20 * Graphics.FogDistance, 0, 0);
    }

    private void LateUpdate()
    {
        Graphics.FogDistance = this.Slider.transform.localPosition.x / (this.background.dimensions.x * this.background.scale.x / 20);
        this.Slider.transform.localPosition = new Vector3(this.background.dimensions.x * this.background.scale.x / 20 * Graphics.FogDistance, 0, 0);
        // The label shows 50% to 100%: 0 gives 50%, 0.5 gives 75% and 1 gives 100%. The knob is
        // placed from the clamped FogDistance, so it snaps back inside the range.
        this.TextMesh.text = (int)(100 * (0.5f + 0.5f * Graphics.FogDistance)) + "%";
    }
}
