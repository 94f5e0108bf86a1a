// Stand-in for UnityEngine.MeshRenderer (Unity engine): a plain Renderer.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
