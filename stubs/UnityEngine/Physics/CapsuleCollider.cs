// Stand-in for UnityEngine.CapsuleCollider (Unity engine): a capsule along the local X, Y or Z axis
// (direction 0, 1, 2), scaled by the transform's lossy scale.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        public int direction { get; set; } = 1;

        internal override Shape WorldShape()
        {
            Vector3 s = AbsScale(transform), axis = Vector3.zero;
            int k = Mathf.Clamp(direction, 0, 2);
            axis[k] = 1f;
            float along = s[k], across = Mathf.Max(s[(k + 1) % 3], s[(k + 2) % 3]);
            float r = radius * across, half = Mathf.Max(0f, height * along * 0.5f - r);
            Vector3 c = transform.TransformPoint(center), u = transform.rotation * axis * half;
            return Shape.Capsule(c - u, c + u, r);
        }
    }
}
