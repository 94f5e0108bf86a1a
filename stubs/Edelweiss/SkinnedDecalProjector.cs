// Stand-in for Edelweiss.DecalSystem.SkinnedDecalProjector (Edelweiss Decal System plug-in): keeps
// what it is made with.
using UnityEngine;

namespace Edelweiss.DecalSystem
{
    public class SkinnedDecalProjector
    {
        public SkinnedDecalProjector(Vector3 position, Quaternion rotation, Vector3 scale, float cullingAngle, float meshOffset, int uv1RectangleIndex, int uv2RectangleIndex, Color vertexColor, float vertexColorBlending)
        {
            Position = position;
            Rotation = rotation;
            Scale = scale;
            CullingAngle = cullingAngle;
            MeshOffset = meshOffset;
            UV1RectangleIndex = uv1RectangleIndex;
            UV2RectangleIndex = uv2RectangleIndex;
            VertexColor = vertexColor;
            VertexColorBlending = vertexColorBlending;
        }

        public Vector3 Position { get; }

        public Quaternion Rotation { get; }

        public Vector3 Scale { get; }

        public float CullingAngle { get; }

        public float MeshOffset { get; }

        public int UV1RectangleIndex { get; }

        public int UV2RectangleIndex { get; }

        public Color VertexColor { get; }

        public float VertexColorBlending { get; }
    }
}
