// Stand-in for UnityEngine.AnimationState (Unity engine): keeps what is set on it; time does not run.
namespace UnityEngine
{
    public class AnimationState
    {
        public string name { get; set; }

        public bool enabled { get; set; }

        public float weight { get; set; }

        public float speed { get; set; } = 1f;

        public float time { get; set; }

        /// <summary>Clip length in seconds: one second unless the host sets another (Unity's is read-only).</summary>
        public float length { get; set; } = 1f;

        public int layer { get; set; }

        /// <summary>Mixing is not simulated.</summary>
        public void AddMixingTransform(Transform mix, bool recursive = true)
        {
        }
    }
}
