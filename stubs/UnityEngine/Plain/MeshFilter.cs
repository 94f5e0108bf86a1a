// Stand-in for UnityEngine.MeshFilter (Unity engine): keeps its mesh.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }
}
