// Stand-in for UnityEngine.AudioClip (Unity engine): a plain asset with a length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds (the setter is for the host only; Unity lacks it).</summary>
        public float length { get; set; }
    }
}
