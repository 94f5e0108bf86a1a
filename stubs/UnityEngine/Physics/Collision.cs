// Stand-in for UnityEngine.Collision and ContactPoint (Unity engine): what OnCollisionEnter, Stay
// and Exit receive, seen from the receiving side (collider and rigidbody are the other's).
namespace UnityEngine
{
    public class Collision
    {
        internal Collision(Collider other, ContactPoint[] contacts, Vector3 relativeVelocity)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            this.contacts = contacts;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; }

        public Rigidbody rigidbody { get; }

        public ContactPoint[] contacts { get; }

        public Vector3 relativeVelocity { get; }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }

        public Vector3 normal { get; }
    }
}
