// Stand-in for UnityEngine.ReflectionProbe (Unity engine): keeps what is set on it; RenderProbe
// renders nothing and answers a new render id.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class ReflectionProbe : Behaviour
    {
        private static int _lastRenderId;

        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);

        public ReflectionProbeClearFlags clearFlags { get; set; }

        public ReflectionProbeMode mode { get; set; }

        public ReflectionProbeRefreshMode refreshMode { get; set; }

        public int resolution { get; set; } = 128;

        public int cullingMask { get; set; } = -1;

        public float intensity { get; set; } = 1f;

        public int RenderProbe()
        {
            return ++_lastRenderId;
        }
    }
}
