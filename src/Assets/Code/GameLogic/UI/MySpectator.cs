using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Assets.Code.GameLogic.UI
{
    /// <summary>
    /// Spectator panel, shown while the free spectator camera is on: the game speed and the depth
    /// of field that F1, F2 and F3 with plus or minus change.
    /// </summary>
    public class MySpectator : MonoBehaviour
    {
        public static MySpectator Instance;

        public tk2dTextMesh SpeedLabel;

        public tk2dTextMesh FocusLabel;

        public tk2dTextMesh ApertureLabel;

        private void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            // Time scale 0.25 shows as "x0.25".
            SpeedLabel.text = "x" + Time.timeScale.ToString("0.##");
            var camera = Camera.main;
            var depthOfField = camera != null ? camera.GetComponent<DepthOfField>() : null;
            if (depthOfField != null)
            {
                FocusLabel.text = depthOfField.focalLength.ToString("0.0");
                ApertureLabel.text = depthOfField.aperture.ToString("0.0");
            }
        }
    }
}
