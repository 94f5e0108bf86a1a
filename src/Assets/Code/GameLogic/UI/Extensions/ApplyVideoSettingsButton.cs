/*
 * Applies the video settings through Graphics.ApplyVideo when its private ApplyVideoSettings
 * method is invoked.
 */
using Assets.Code.GameLogic.UI.Settings;
using Assets.Code.UI;
using UnityEngine;
using Graphics = Assets.Code.GameLogic.UI.Settings.Graphics;


namespace Assets.Code.GameLogic.UI.Extensions
{
    public class ApplyVideoSettingsButton : MonoBehaviour
    {
        private void ApplyVideoSettings()
        {
            Graphics.ApplyVideo(); 
        }
    }
}
