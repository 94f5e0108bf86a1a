// Stand-in for UnityEngine.SpringJoint (Unity engine): keeps what is set on it.
namespace UnityEngine
{
    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 10f;

        public float damper { get; set; } = 0.2f;

        public float minDistance { get; set; }

        public float maxDistance { get; set; }
    }
}
