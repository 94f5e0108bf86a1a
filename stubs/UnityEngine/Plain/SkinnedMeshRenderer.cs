// Stand-in for UnityEngine.SkinnedMeshRenderer and SkinQuality (Unity engine): keeps what is set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> _blendShapeWeights = new Dictionary<int, float>();

        public Transform[] bones { get; set; } = new Transform[0];

        public SkinQuality quality { get; set; }

        public Mesh sharedMesh { get; set; }

        public float GetBlendShapeWeight(int index)
        {
            return _blendShapeWeights.TryGetValue(index, out float weight) ? weight : 0f;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            _blendShapeWeights[index] = value;
        }
    }

    /// <summary>
    /// Only Auto here, unlike Unity, which also has Bone1, Bone2, Bone4.
    /// </summary>
    public enum SkinQuality
    {
        Auto = 0
    }
}
