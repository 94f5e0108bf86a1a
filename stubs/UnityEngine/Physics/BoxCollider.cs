// Stand-in for UnityEngine.BoxCollider (Unity engine): an oriented box of the given size, scaled by
// the transform's lossy scale.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape WorldShape()
        {
            return Shape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size * 0.5f, AbsScale(transform)));
        }
    }
}
