// Stand-in for UnityEngine.Material (Unity engine): keeps its property values in dictionaries;
// HasProperty answers for the properties that were set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy of the source's shader, name and property values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
            _vectors = new Dictionary<string, Vector4>(source._vectors);
            _textures = new Dictionary<string, Texture>(source._textures);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        /// <summary>
        /// In Unity, HasProperty asks the shader. Here a name counts only once a Set call has
        /// stored it, under any of the four kinds, so a property that was never set answers false.
        /// </summary>
        public bool HasProperty(string name)
        {
            return _floats.ContainsKey(name) || _colors.ContainsKey(name) || _vectors.ContainsKey(name) || _textures.ContainsKey(name);
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        /// <summary>
        /// For a name that was never set, the getters here give 0, transparent black, a zero vector
        /// or null. Unity gives the shader's default value instead.
        /// </summary>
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

        public void SetTexture(string name, Texture value)
        {
            _textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return _textures.TryGetValue(name, out Texture value) ? value : null;
        }
    }
}
