// Stand-in for UnityEngine.ConfigurableJoint (Unity engine): a Joint that keeps what is set on it.
namespace UnityEngine
{
    public class ConfigurableJoint : Joint
    {
    }
}
