/*
 * Stores key bindings and mouse and camera tuning for the Controls singleton and saves each one to
 * PlayerPrefs. Bindings load lazily: Get fills the _data cache from PlayerPrefs, or from
 * DefaultFor, on first use. Set replaces the cached key and saves at once. MouseIntensity and
 * CameraDynamics load in Awake and are saved on every assignment.
 */
using Assets.Code.Generic;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.UI.Settings
{
    public class Controls : Monosingleton<Controls>
    {
        public enum Setting
        {
            Forward,
            Backward,
            Sprint,
            Action0,
            Action1,
            Action2,
            Action3,
            Menu
        }

        private float _mouseIntensity, _cameraDynamics;

        /// <summary>
        /// Caches the bindings read so far. A setting missing here has not been read or set since
        /// startup.
        /// </summary>
        private Dictionary<Setting, KeyCode> _data = new Dictionary<Setting, KeyCode>();

        protected override void Awake()
        {
            base.Awake();
            // Both values load through their setters, which write them back and save. The defaults
            // are 0.5 and 0.
            MouseIntensity = PlayerPrefs.GetFloat("Controls/MouseIntensity", 0.5f);
            CameraDynamics = PlayerPrefs.GetFloat("Controls/CameraDynamics", 0f);
        }

        private KeyCode DefaultFor(Setting value)
        {
            switch (value)
            {
                case Setting.Forward:
                    return KeyCode.W;
                case Setting.Backward:
                    return KeyCode.S;
                case Setting.Sprint:
                    return KeyCode.LeftShift;
                // by default: 0 - RMB, 1 - LMB
                case Setting.Action0:
                    return KeyCode.Mouse1;
                case Setting.Action1:
                    return KeyCode.Mouse0;
                case Setting.Action2:
                    return KeyCode.Mouse2;
                case Setting.Action3:
                    return KeyCode.Mouse3;
                case Setting.Menu:
                    return KeyCode.Tab;
                default:
                    Debug.LogError("missing setting default for: " + value);
                    return KeyCode.Escape;
            }
        }

        public float MouseIntensity
        {
            get { return this._mouseIntensity; }
            set
            {
                this._mouseIntensity = value;
                PlayerPrefs.SetFloat("Controls/MouseIntensity", this._mouseIntensity);
                PlayerPrefs.Save();
            }
        }
        public float CameraDynamics
        {
            get { return this._cameraDynamics; }
            set
            {
                this._cameraDynamics = value;
                PlayerPrefs.SetFloat("Controls/CameraDynamics", this._cameraDynamics);
                PlayerPrefs.Save();
            }
        }

        public int Get(Setting s)
        {
            if (!this._data.ContainsKey(s))
                this._data.Add(s, (KeyCode)PlayerPrefs.GetInt("Controls/" + s, (int)this.DefaultFor(s)));
            return (int)this._data[s];
        }

        public void Set(Setting s, KeyCode value)
        {
            // Replacing the cached key lets Get return it without reading PlayerPrefs again.
            this._data[s] = value;
            PlayerPrefs.SetInt("Controls/" + s, (int)this._data[s]);
            PlayerPrefs.Save();
        }
    }
}
