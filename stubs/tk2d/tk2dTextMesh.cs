// Stand-in for tk2dTextMesh (2D Toolkit): keeps its text, color and scale; builds no mesh.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    public string text { get; set; } = string.Empty;

    public Color color { get; set; } = Color.white;

    public Vector3 scale { get; set; } = Vector3.one;

    /// <summary>Rebuilds the mesh at once; there is no mesh here, so nothing to do.</summary>
    public void ForceBuild()
    {
    }
}
