// Part of the engine stand-in (not Unity API): finds and calls a MonoBehaviour's messages (Awake,
// Update, OnCollisionEnter, SendMessage targets, ...) by reflection, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>The most derived method of that name, public or not, declared below MonoBehaviour.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            if (_cache.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        if (m.GetParameters().Length == 0)
                            break;
                    }
                if (found != null)
                    break;
            }
            _cache[key] = found;
            return found;
        }

        /// <summary>Calls the message if the behaviour has it; an IEnumerator result runs as a coroutine.</summary>
        internal static bool Send(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
                return false;
            object result = Invoke(target, m, arg);
            if (result is IEnumerator routine && target.gameObject.activeInHierarchy)
                target.StartCoroutine(routine);
            return true;
        }

        internal static object Call(MonoBehaviour target, string name, object arg)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                Debug.LogError("Method '" + name + "' not found on " + target.GetType().Name);
                return null;
            }
            return Invoke(target, m, arg);
        }

        private static object Invoke(MonoBehaviour target, MethodInfo m, object arg)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Engine.ReportException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Engine.ReportException(e);
            }
            return null;
        }
    }
}
