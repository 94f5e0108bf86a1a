// Host side of the engine stand-in (not Unity API): the frame loop, the lifecycle of components,
// destruction, scene loading and asset building. The host (example/, tests) drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Behaviour> _pending = new List<Behaviour>();
        private static readonly List<Object> _destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> _timedDestroys = new List<KeyValuePair<Object, float>>();
        private static int _deferDepth;
        private static int _assetDepth;
        private static string _sceneToLoad;
        private static float _fixedAccumulator;

        /// <summary>Host only: exceptions that scripts threw during messages, in order.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>Host only: the length of one frame in seconds, unscaled.</summary>
        public static float FrameTime = 1f / 60f;

        /// <summary>Host only: set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        internal static bool BuildingAssets
        {
            get { return _assetDepth > 0; }
        }

        /// <summary>Host only: builds assets (prefabs): objects made inside never join the scene
        /// and never get messages, until they are instantiated.</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            _assetDepth++;
            try
            {
                return build();
            }
            finally
            {
                _assetDepth--;
            }
        }

        /// <summary>Host only: builds scene objects the way a scene file is loaded: every field is
        /// set before the first Awake and OnEnable run.</summary>
        public static void Load(Action build)
        {
            _deferDepth++;
            try
            {
                build();
            }
            finally
            {
                EndDefer();
            }
        }

        internal static void BeginDefer()
        {
            _deferDepth++;
        }

        internal static void EndDefer()
        {
            if (--_deferDepth > 0)
                return;
            Behaviour[] pending = _pending.ToArray();
            _pending.Clear();
            foreach (Behaviour b in pending)
                b.Pending = false;
            foreach (Behaviour b in pending)
                Awaken(b);
        }

        /// <summary>Host only: runs the given number of frames, or fewer if the program quits.</summary>
        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
                Step();
        }

        /// <summary>Host only: runs frames until the condition holds or the frame count runs out;
        /// tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (condition())
                    return true;
                Step();
            }
            return condition();
        }

        /// <summary>Host only: runs one frame.</summary>
        public static void Step()
        {
            if (_sceneToLoad != null)
                LoadRequestedScene();
            Time.BeginFrame(FrameTime);
            CallStarts();

            float scaled = FrameTime * Time.timeScale;
            _fixedAccumulator += scaled;
            while (_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time.InFixedStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                ForEachBehaviour("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Coroutines.Resume(Coroutines.Phase.Fixed);
                Time.InFixedStep = false;
            }

            CallStarts();
            ForEachBehaviour("Update");
            Coroutines.Resume(Coroutines.Phase.Update);
            ForEachBehaviour("LateUpdate");
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);

            for (int i = _timedDestroys.Count - 1; i >= 0; i--)
                if (_timedDestroys[i].Value <= Time.time)
                {
                    DestroyAtEndOfFrame(_timedDestroys[i].Key);
                    _timedDestroys.RemoveAt(i);
                }
            while (_destroyQueue.Count > 0)
            {
                Object[] queue = _destroyQueue.ToArray();
                _destroyQueue.Clear();
                foreach (Object o in queue)
                    DestroyNow(o);
            }
            _behaviours.RemoveAll(b => b.Destroyed);
            Input.EndFrame();
        }

        /// <summary>Host only: destroys every object, assets aside, and resets time and input, so a
        /// test starts from an empty world.</summary>
        public static void Reset()
        {
            DestroyAll();
            _objects.Clear();
            _behaviours.Clear();
            _pending.Clear();
            _destroyQueue.Clear();
            _timedDestroys.Clear();
            _sceneToLoad = null;
            _fixedAccumulator = 0f;
            _deferDepth = 0;
            QuitRequested = false;
            Errors.Clear();
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
        }

        /// <summary>Host only: the player quits, as the engine ends a run: every behaviour gets
        /// OnApplicationQuit, every object is destroyed, and PlayerPrefs are written.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (!b.Destroyed && b.Awoken)
                    Messages.Send(b, "OnApplicationQuit", null);
            DestroyAll();
            PlayerPrefs.Save();
        }

        /// <summary>Destroys every scene object, also those made while others are torn down.</summary>
        private static void DestroyAll()
        {
            for (int i = 0; i < 10 && _objects.Count > 0; i++)
                foreach (GameObject go in _objects.ToArray())
                    if (go.transform.parent == null || go.transform.parent.Destroyed)
                        DestroyNow(go);
        }

        private static void CallStarts()
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (!b.Started && b.Awoken && b.isActiveAndEnabled)
                {
                    b.Started = true;
                    Messages.Send(b, "Start", null);
                }
        }

        private static void ForEachBehaviour(string message)
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (b.Started && b.isActiveAndEnabled)
                    Messages.Send(b, message, null);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return _objects.Where(g => !g.Destroyed).ToArray();
        }

        internal static void Register(GameObject go)
        {
            if (!go.IsAsset)
                _objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.IsAsset || !(c is Behaviour b))
                return;
            if (b is MonoBehaviour mb)
                _behaviours.Add(mb);
            if (_deferDepth > 0)
            {
                b.Pending = true;
                _pending.Add(b);
            }
            else
            {
                Awaken(b);
            }
        }

        /// <summary>Awake once the GameObject is active, then OnEnable while enabled.</summary>
        private static void Awaken(Behaviour b)
        {
            if (b.Destroyed || b.Pending || b.gameObject.IsAsset || !b.gameObject.activeInHierarchy)
                return;
            if (!b.Awoken)
            {
                b.Awoken = true;
                if (b is MonoBehaviour mb)
                    Messages.Send(mb, "Awake", null);
            }
            if (b.enabled && !b.EnabledCalled && !b.Destroyed && b.gameObject.activeInHierarchy)
            {
                b.EnabledCalled = true;
                if (b is MonoBehaviour mb)
                    Messages.Send(mb, "OnEnable", null);
            }
        }

        private static void Disable(Behaviour b)
        {
            if (!b.EnabledCalled)
                return;
            b.EnabledCalled = false;
            if (b is MonoBehaviour mb)
                Messages.Send(mb, "OnDisable", null);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || b.gameObject.IsAsset)
                return;
            if (b.enabled)
                Awaken(b);
            else
                Disable(b);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.IsAsset)
                return;
            foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
            {
                if (nowActive)
                {
                    Awaken(b);
                }
                else if (!b.gameObject.activeInHierarchy)
                {
                    Disable(b);
                    if (b is MonoBehaviour mb)
                        Coroutines.StopAll(mb, true);
                }
            }
        }

        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!_destroyQueue.Contains(obj))
                _destroyQueue.Add(obj);
        }

        internal static void DestroyLater(Object obj, float t)
        {
            _timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.Destroyed)
                return;
            if (obj is GameObject go)
            {
                // Every OnDisable of the object and its children runs before any part is destroyed.
                if (!go.IsAsset)
                    foreach (Behaviour b in go.GetComponentsInChildren<Behaviour>(true))
                        Disable(b);
                // The object's own components go first, while its children still stand.
                foreach (Component c in go.Components.ToArray().Reverse())
                    DestroyComponent(c);
                foreach (Transform child in go.transform.Children.ToArray())
                    DestroyNow(child.gameObject);
                go.transform.parent?.Children.Remove(go.transform);
                go.Destroyed = true;
                _objects.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.Components.Remove(c);
            }
            else
            {
                obj.Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.Destroyed)
                return;
            if (c is Behaviour b && !c.gameObject.IsAsset)
            {
                Disable(b);
                if (b is MonoBehaviour mb)
                {
                    Coroutines.StopAll(mb, true);
                    if (b.Awoken)
                        Messages.Send(mb, "OnDestroy", null);
                }
            }
            c.Destroyed = true;
        }

        internal static void RequestScene(string name)
        {
            _sceneToLoad = name;
        }

        private static void LoadRequestedScene()
        {
            string name = _sceneToLoad;
            _sceneToLoad = null;
            Action build = SceneManager.Builder(name);
            if (build == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in _objects.ToArray())
                if (go.transform.parent == null && !go.KeepOnLoad)
                    DestroyNow(go);
            SceneManager.SetActive(name);
            Load(build);
        }

        internal static void ReportException(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }
    }
}
