// Stand-in for UnityEngine.Time (Unity engine): advanced by Engine.Step by a fixed frame length,
// without waiting for the wall clock.
namespace UnityEngine
{
    /// <summary>
    /// Time moves only by the step passed to BeginFrame, so realtimeSinceStartup follows that step
    /// rather than the wall clock as in Unity, and smoothDeltaTime is the raw deltaTime with no
    /// smoothing.
    /// </summary>
    public static class Time
    {
        private static float _deltaTime;

        internal static bool InFixedStep;

        /// <summary>The frame's scaled length; inside FixedUpdate, the fixed step.</summary>
        public static float deltaTime
        {
            get { return InFixedStep ? fixedDeltaTime : _deltaTime; }
        }

        public static float unscaledDeltaTime { get; private set; }

        public static float smoothDeltaTime
        {
            get { return deltaTime; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float fixedTime { get; internal set; }

        public static float realtimeSinceStartup { get; private set; }

        public static float timeSinceLevelLoad
        {
            get { return time - LevelLoadTime; }
        }

        internal static float LevelLoadTime;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void BeginFrame(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            _deltaTime = step * timeScale;
            time += _deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            _deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = realtimeSinceStartup = LevelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            InFixedStep = false;
        }
    }
}
