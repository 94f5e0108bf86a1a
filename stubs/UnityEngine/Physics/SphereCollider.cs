// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere scaled by the largest axis of
// the transform's lossy scale.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 s = AbsScale(transform);
            Vector3 c = transform.TransformPoint(center);
            return Shape.Capsule(c, c, radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
        }
    }
}
