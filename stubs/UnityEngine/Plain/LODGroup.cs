// Stand-in for UnityEngine.LODGroup (Unity engine): a plain component.
namespace UnityEngine
{
    public class LODGroup : Component
    {
    }
}
