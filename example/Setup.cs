using System;
using System.Linq;
using System.Reflection;
using Assets.Code.GameLogic;
using Assets.Code.GameLogic.Audio;
using Assets.Code.UI.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// The engine's part: the first scene, and the asset store that makes each scene and prefab the
    /// scripts ask for as a blank placeholder (a GameObject with the named component and the child
    /// parts and references its scripts look up). Public, so tests use the same set-up.
    /// </summary>
    public static class Setup
    {
        private static bool _installed;

        /// <summary>Registers every scene and prefab; once per process.</summary>
        public static void Install()
        {
            if (_installed)
                return;
            _installed = true;
            Resources.Provider = Singleton;
            SceneManager.Register("Launcher", () =>
            {
                new GameObject("Launcher").AddComponent<Launcher>();
                // The first scene holds the key bindings; the Launcher's patches set them.
                new GameObject("#Controls").AddComponent<Controls>();
                // And the network manager, which outlives every scene.
                NetworkManager();
                // The sound manager too: it reads the saved volumes before the Launcher's patches set theirs.
                Audiomanager.Create();
            });
            Menus.Register();
            Maps.Register();
        }

        /// <summary>Loads the first scene, whose Launcher begins everything, at the next frame.</summary>
        public static void StartFirstScene()
        {
            SceneManager.LoadScene("Launcher");
        }

        /// <summary>The network manager, on the port that NETWORK_PORT names (else its own, 7777).</summary>
        public static CustomNetworkManager NetworkManager()
        {
            CustomNetworkManager manager = new GameObject("CustomNetworkManager").AddComponent<CustomNetworkManager>();
            string port = Environment.GetEnvironmentVariable("NETWORK_PORT");
            if (!string.IsNullOrEmpty(port))
                manager.networkPort = int.Parse(port);
            return manager;
        }

        /// <summary>Registers a prefab under its Resources path.</summary>
        public static GameObject Prefab(string path, Func<GameObject> build)
        {
            GameObject prefab = Engine.BuildAsset(build);
            Resources.Register(path, prefab);
            return prefab;
        }

        /// <summary>A child GameObject of the parent holding a component of type T.</summary>
        public static T Part<T>(Component parent, string name) where T : Component
        {
            return Part<T>(parent.gameObject, name);
        }

        public static T Part<T>(GameObject parent, string name) where T : Component
        {
            return (T)Part(parent, name, typeof(T));
        }

        /// <summary>
        /// Gives each empty field of the component that holds a part of the object (an engine or
        /// plug-in component, or a GameObject) a child part of that type named after the field, as
        /// a scene file would hold it. Fields named in skip stay empty.
        /// </summary>
        public static T Fill<T>(T component, params string[] skip) where T : Component
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = component.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (skip.Contains(f.Name) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(component) as Object != null)
                        continue;
                    if (f.FieldType == typeof(GameObject))
                        f.SetValue(component, Part<Transform>(component, f.Name).gameObject);
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == engine && !f.FieldType.IsAbstract)
                        f.SetValue(component, Part(component.gameObject, f.Name, f.FieldType));
                }
            return component;
        }

        /// <summary>A child GameObject of the parent holding a component of the type.</summary>
        public static Component Part(GameObject parent, string name, Type type)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child.GetComponent(type) ?? child.AddComponent(type);
        }

        /// <summary>
        /// The "#" prefabs of the singletons: a GameObject named "#Type" with that component.
        /// </summary>
        private static Object Singleton(string path)
        {
            if (!path.StartsWith("#"))
                return null;
            string name = path.Substring(1);
            Type type = typeof(Launcher).Assembly.GetTypes().FirstOrDefault(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            if (type == null)
                return null;
            return Engine.BuildAsset(() => Fill(new GameObject(path).AddComponent(type)).gameObject);
        }
    }
}
