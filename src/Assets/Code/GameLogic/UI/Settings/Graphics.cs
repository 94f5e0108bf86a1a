/*
 * A static store of graphics options, loaded from PlayerPrefs in the static constructor on first
 * use. The Setting flags are floats kept in _data and count as on when above 0.5. Set changes a
 * flag in memory and raises OnChange, and SaveSettings writes all flags to PlayerPrefs. Quality
 * applies and saves itself at once. Resolution holds an index into Screen.resolutions that
 * ApplyVideo puts into effect. FogDistance and LODDistance are clamped to 0..1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Code.GameLogic.UI.Settings
{
    public static class Graphics
    {
        public enum Setting
        {
            OCCULUSION,

            OBSCURANCE,

            BLOOM,

            SUNSHAFTS,

            DEPTH_BLUR,

            DISPLAY_FPS,

            FULLSCREEN,

            INVERT_Y,

            GLOBAL_ILLUMINATION,

            ATTACK_INDICATOR,

            RAGDOLLS
        }

        /// <summary>
        /// Holds one float per Setting. The static constructor adds every member, so Get never
        /// misses a key.
        /// </summary>
        private static Dictionary<Setting, float> _data;

        private static int _quality, _resolution;
        private static float _fogDistance, _lodDistance;

        public static event Action<Setting, float> OnChange;
        public static event Action<int> OnQualityChange;

        /// <summary>
        /// Assigning Quality here applies the saved level, default 3, on first use. No
        /// OnQualityChange handler can be attached yet, because attaching one runs this constructor
        /// first.
        /// </summary>
        static Graphics()
        {
            Quality = PlayerPrefs.GetInt("Graphics/QualityLevel", 3);
            _fogDistance = PlayerPrefs.GetFloat("Graphics/FogDistance", 0.5f);
            _lodDistance = PlayerPrefs.GetFloat("Graphics/LODDistance", 1f);
            _data = new Dictionary<Setting, float>();
            foreach (var s in Enum.GetValues(typeof(Setting)).Cast<Setting>())
                _data.Add(s, PlayerPrefs.GetFloat("Graphics/" + s));
            // RAGDOLLS is reassigned to itself only so that Set applies its physics step at
            // startup.
            Set(Setting.RAGDOLLS, Get(Setting.RAGDOLLS));
        }

        public static float Get(Setting s)
        {
            return _data[s];
        }
        public static void Set(Setting s, float value)
        {
            _data[s] = value;
            if (OnChange != null)
                OnChange(s, value);
            if (s == Setting.RAGDOLLS)
            {
                if (value > 0.5f)
                {
                    // Ragdolls on gives a 0.02 s physics step, which is 50 steps per second; off
                    // gives 0.05 s, which is 20 per second.
                    Time.fixedDeltaTime = 0.020f;
                }
                else
                {
                    Time.fixedDeltaTime = 0.050f;
                }
            }
        }


        public static int Quality
        {
            get { return _quality; }
            set
            {
                _quality = value;
                QualitySettings.SetQualityLevel(_quality);
                if (OnQualityChange != null)
                    OnQualityChange(_quality);

                PlayerPrefs.SetInt("Graphics/QualityLevel", _quality);
                PlayerPrefs.Save();

                // The shader LOD cap rises by 50 per quality level: level 0 gives 150 and level 3
                // gives 300.
                Shader.globalMaximumLOD = 150 + _quality * 50;
                Debug.Log("Shader.globalMaximumLOD " + Shader.globalMaximumLOD);
                Debug.Log("_Quality: " + value);
            }
        }

        public static int Resolution
        {
            get { return _resolution; }
            set
            {
                UnityEngine.Resolution[] supportedResolutions = Screen.resolutions;
                _resolution = value;

                // An index past the end of the list falls back to 0, the first listed resolution.
                if (value >= supportedResolutions.Length)
                    _resolution = 0;
            }
        }

        public static void ApplyVideo()
        {
            UnityEngine.Resolution[] supportedResolutions = Screen.resolutions;
            // The resolution is set windowed first; the next line then applies fullscreen from the
            // FULLSCREEN flag.
            Screen.SetResolution(supportedResolutions[_resolution].width, supportedResolutions[_resolution].height, false, supportedResolutions[_resolution].refreshRate);
            Screen.fullScreen = Get(Setting.FULLSCREEN) > 0.5f;
        }

        public static float FogDistance
        {
            get { return _fogDistance; }
            set
            {
                _fogDistance = Mathf.Clamp01(value);
                // The value is written but not flushed to disk. A later PlayerPrefs.Save, such as
                // the one in SaveSettings or in the Quality setter, flushes it.
                PlayerPrefs.SetFloat("Graphics/FogDistance", value);
            }
        }
        public static float LODDistance
        {
            get { return _lodDistance; }
            set
            {
                _lodDistance = Mathf.Clamp01(value);
                PlayerPrefs.SetFloat("Graphics/LODDistance", value);
            }
        }

        public static void SaveSettings()
        {
            // Quality is saved here too. FogDistance and LODDistance are not set here; they are
            // only flushed if their setters have already written them.
            foreach (var s in Enum.GetValues(typeof(Setting)).Cast<Setting>())
                PlayerPrefs.SetFloat("Graphics/" + s, _data[s]);
            PlayerPrefs.SetInt("Graphics/QualityLevel", _quality);
            PlayerPrefs.Save();
        }
    }
}
