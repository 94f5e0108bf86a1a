// Stand-in for UnityEngine.HingeJoint (Unity engine): keeps what is set on it.
namespace UnityEngine
{
    public class HingeJoint : Joint
    {
        public bool useLimits { get; set; }

        public JointLimits limits { get; set; }

        public bool useSpring { get; set; }

        public JointSpring spring { get; set; }
    }
}
