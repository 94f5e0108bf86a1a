// Stand-in for UnityEngine.Light and LightShadows (Unity engine): keeps what is set on it.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;

        public Texture cookie { get; set; }

        public LightShadows shadows { get; set; }
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1
    }
}
