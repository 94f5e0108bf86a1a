// Stand-in for UnityEngine.SpriteRenderer (Unity engine): keeps its colour.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }
}
