// Stand-in for UnityEngine.Joint (Unity engine): keeps what is set on it; it neither holds bodies
// together nor breaks. While enableCollision is off, the two bodies get no contacts with each
// other, as in Unity.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }

        public Vector3 anchor { get; set; }

        public Vector3 connectedAnchor { get; set; }

        public bool autoConfigureConnectedAnchor { get; set; } = true;

        public Vector3 axis { get; set; } = Vector3.right;

        public float breakForce { get; set; } = float.PositiveInfinity;

        public float breakTorque { get; set; } = float.PositiveInfinity;

        public bool enableCollision { get; set; }

        public bool enablePreprocessing { get; set; } = true;
    }

    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
    }
}
