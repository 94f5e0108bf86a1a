/*
 * Displays frames per second, plus the ping while a network client is active, and is shown or
 * hidden by the DISPLAY_FPS graphics setting.
 */
using Assets.Code.GameLogic.UI.Settings;
using UnityEngine;
using UnityEngine.Networking;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;


namespace Assets.Code.GameLogic.UI.Extensions
{
    public class FPSLabel : MonoBehaviour
    {
        private float updateRate = 1.0f;
        private float frameCount = 0;
        private float dt = 0;
        private float fps = 0;
        private tk2dTextMesh TextMesh = null;

        private void Awake()
        {
            TextMesh = GetComponent<tk2dTextMesh>();

            // Values above 0.5 count as on; the handler stays subscribed while the object is
            // inactive, so the setting can turn it back on.
            gameObject.SetActive(Graphics.Get(Graphics.Setting.DISPLAY_FPS) > 0.5f);
            Graphics.OnChange += OnChange;
        }

        private void OnChange(Graphics.Setting setting, float value)
        {
            if(setting == Graphics.Setting.DISPLAY_FPS)
                gameObject.SetActive(value > 0.5f);
        }

        private void OnDestroy()
        {
            Graphics.OnChange -= OnChange;
        }

        private void Update()
        {
            frameCount++;
            dt += Time.unscaledDeltaTime;
            if (dt > 1.0 / updateRate)
            {
                // With updateRate 1 this runs about once a second; e.g. 61 frames over 1.02 s
                // gives 59.8, shown as 59, and subtracting the period keeps the 0.02 s remainder.
                fps = frameCount / dt;
                frameCount = 0;
                dt -= 1.0f / updateRate;
                TextMesh.text = "FPS: " + (int)fps + (!NetworkClient.active ? string.Empty : "\nPing:" + CustomNetworkManager.Instance.LocalClientToServerPing);
            }
        }
    }
}
