// Stand-in for UnityEngine.ParticleSystemRenderer (Unity engine): a plain Renderer.
namespace UnityEngine
{
    public class ParticleSystemRenderer : Renderer
    {
    }
}
