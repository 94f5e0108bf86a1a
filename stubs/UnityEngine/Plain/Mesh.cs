// Stand-in for UnityEngine.Mesh (Unity engine): a plain asset.
namespace UnityEngine
{
    public class Mesh : Object
    {
    }
}
