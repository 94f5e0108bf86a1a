// Stand-in for Edelweiss.DecalSystem.SkinnedDecalsMesh (Edelweiss Decal System plug-in): keeps its
// projectors in a list; no geometry is built, so Normals stays empty.
using System.Collections.Generic;
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    public class SkinnedDecalsMesh
    {
        public SkinnedDecalsMesh(DS_SkinnedDecals decals)
        {
            Initialize(decals);
        }

        public DS_SkinnedDecals Decals { get; private set; }

        public List<SkinnedDecalProjector> Projectors { get; } = new List<SkinnedDecalProjector>();

        public List<Vector3> Normals { get; } = new List<Vector3>();

        public void Initialize(DS_SkinnedDecals decals)
        {
            Decals = decals;
        }

        public void AddProjector(SkinnedDecalProjector projector)
        {
            Projectors.Add(projector);
        }

        public void RemoveProjector(SkinnedDecalProjector projector)
        {
            Projectors.Remove(projector);
        }

        public void ClearAll()
        {
            Projectors.Clear();
            Normals.Clear();
        }

        /// <summary>Would project the mesh into the active projector; no geometry is made.</summary>
        public void Add(Mesh mesh, Transform[] bones, SkinQuality skinQuality, Matrix4x4 worldToMeshMatrix, Matrix4x4 meshToWorldMatrix)
        {
        }

        public void OffsetActiveProjectorVertices()
        {
        }
    }
}
