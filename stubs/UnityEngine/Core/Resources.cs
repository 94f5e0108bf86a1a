// Stand-in for UnityEngine.Resources (Unity engine): answers from the assets that the host
// registered under their Resources paths; null where none.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>Host only: asked for a path that nothing is registered under; may make and
        /// return the asset (it is then registered), or null.</summary>
        public static Func<string, Object> Provider;

        /// <summary>Host only: registers an asset under its path (as "Folder/Name").</summary>
        public static void Register(string path, Object asset)
        {
            _assets[path] = asset;
        }

        public static Object Load(string path)
        {
            if (_assets.TryGetValue(path, out Object asset))
                return asset;
            asset = Provider?.Invoke(path);
            if (asset != null)
                _assets[path] = asset;
            return asset;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return As(Load(path), systemTypeInstance);
        }

        /// <summary>The asset as that type; for a component type, that component of a prefab.</summary>
        private static Object As(Object asset, Type type)
        {
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// <summary>Every registered asset in the folder (and below it).</summary>
        public static Object[] LoadAll(string path)
        {
            string prefix = path.TrimEnd('/') + "/";
            return _assets.Where(a => path.Length == 0 || a.Key.StartsWith(prefix)).OrderBy(a => a.Key, StringComparer.Ordinal).Select(a => a.Value).ToArray();
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return LoadAll(path).Select(a => As(a, systemTypeInstance)).Where(a => a != null).ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return LoadAll(path, typeof(T)).Cast<T>().ToArray();
        }
    }
}
