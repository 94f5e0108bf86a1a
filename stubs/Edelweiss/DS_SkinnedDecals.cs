// Stand-in for DS_SkinnedDecals (Edelweiss Decal System plug-in, global namespace): keeps what is
// set on it; pushing meshes to it draws nothing.
using Edelweiss.DecalSystem;
using UnityEngine;

public class DS_SkinnedDecals : MonoBehaviour
{
    public bool UseVertexColors { get; set; }

    public Rect[] uvRectangles { get; set; } = new Rect[0];

    public void UpdateDecalsMeshes(SkinnedDecalsMesh decalsMesh)
    {
    }

    public void UpdateSkinnedDecalsMeshes(SkinnedDecalsMesh decalsMesh)
    {
    }
}
