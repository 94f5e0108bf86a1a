// Stand-in for UnityEngine.SceneManagement (Unity engine): LoadScene unloads the scene's objects
// (not DontDestroyOnLoad ones) at the next frame and builds the named scene that the host registered.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public int buildIndex { get; internal set; }

        public bool isLoaded
        {
            get { return name != null; }
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly List<string> _order = new List<string>();
        private static Scene _active;

        /// <summary>Host only: when no scene of that name is registered, may return its builder.</summary>
        public static Func<string, Action> Provider;

        /// <summary>Host only: registers the builder of a scene: it makes the scene's objects.</summary>
        public static void Register(string name, Action build)
        {
            if (!_scenes.ContainsKey(name))
                _order.Add(name);
            _scenes[name] = build;
        }

        internal static Action Builder(string name)
        {
            if (!_scenes.TryGetValue(name, out Action build) && Provider != null && (build = Provider(name)) != null)
                Register(name, build);
            return build;
        }

        internal static void SetActive(string name)
        {
            _active = new Scene { name = name, buildIndex = _order.IndexOf(name) };
            Time.LevelLoadTime = Time.time;
        }

        public static Scene GetActiveScene()
        {
            return _active;
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.RequestScene(_order[sceneBuildIndex]);
        }
    }
}
