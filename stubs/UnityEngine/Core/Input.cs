// Stand-in for UnityEngine.Input (Unity engine), the device: key, mouse and axis state that the host
// sets between frames. A key pressed before a frame is "down" during that frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static Vector2 mouseScrollDelta { get; set; }

        public static string inputString { get; set; } = "";

        public static bool anyKey
        {
            get { return _held.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return _down.Count > 0; }
        }

        /// <summary>Host only: presses (true) or releases (false) a key or mouse button.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && _held.Add(key))
                _down.Add(key);
            else if (!pressed && _held.Remove(key))
                _up.Add(key);
        }

        /// <summary>Host only: sets an axis such as "Mouse X" or "Forward".</summary>
        public static void SetAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        public static bool GetKey(KeyCode key)
        {
            return _held.Contains(key);
        }

        /// <summary>A key by its input name, such as "space", "left shift" or "joystick button 3".</summary>
        public static bool GetKey(string name)
        {
            return System.Enum.TryParse(name.Replace(" ", ""), true, out KeyCode key) && GetKey(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static float GetAxis(string axisName)
        {
            return _axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            mouseScrollDelta = Vector2.zero;
            inputString = "";
        }

        internal static void Reset()
        {
            _held.Clear();
            _axes.Clear();
            EndFrame();
        }
    }
}
