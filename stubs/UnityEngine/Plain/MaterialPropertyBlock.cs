// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine): keeps the values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return _floats.TryGetValue(name, out float value) ? value : 0f;
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        public Color GetColor(string name)
        {
            return _colors.TryGetValue(name, out Color value) ? value : default(Color);
        }

        public void SetVector(string name, Vector4 value)
        {
            _vectors[name] = value;
        }

        public Vector4 GetVector(string name)
        {
            return _vectors.TryGetValue(name, out Vector4 value) ? value : default(Vector4);
        }
    }
}
