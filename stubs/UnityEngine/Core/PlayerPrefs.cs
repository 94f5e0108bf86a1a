// Stand-in for UnityEngine.PlayerPrefs (Unity engine): values kept in a JSON file that Save writes
// and the first use (or a new FilePath) reads.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        private static Store _store;
        private static string _filePath = System.Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.json";

        /// <summary>Host only: the file the values are kept in; setting it reads that file anew,
        /// as a new start of the program would.</summary>
        public static string FilePath
        {
            get { return _filePath; }
            set
            {
                _filePath = value;
                _store = null;
            }
        }

        private static Store Values
        {
            get
            {
                if (_store == null)
                    _store = File.Exists(_filePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(_filePath)) ?? new Store() : new Store();
                return _store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.Ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.Floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.Strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Forget(key);
            Values.Ints[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            Forget(key);
            Values.Floats[key] = value;
        }

        public static void SetString(string key, string value)
        {
            Forget(key);
            Values.Strings[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.Ints.ContainsKey(key) || Values.Floats.ContainsKey(key) || Values.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Forget(key);
        }

        public static void DeleteAll()
        {
            _store = new Store();
        }

        private static void Forget(string key)
        {
            Values.Ints.Remove(key);
            Values.Floats.Remove(key);
            Values.Strings.Remove(key);
        }

        /// <summary>
        /// Values reach the file only through this call; Unity also writes them on its own when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }
}
