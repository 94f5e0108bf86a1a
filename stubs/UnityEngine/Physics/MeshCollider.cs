// Stand-in for UnityEngine.MeshCollider (Unity engine): no mesh; the shape is a box of size 1
// around the transform, scaled and rotated with it.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        internal override Shape WorldShape()
        {
            return Shape.Box(transform.position, transform.rotation, AbsScale(transform) * 0.5f);
        }
    }
}
