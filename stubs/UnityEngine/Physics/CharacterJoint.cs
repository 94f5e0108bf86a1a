// Stand-in for UnityEngine.CharacterJoint (Unity engine): a Joint that keeps what is set on it.
namespace UnityEngine
{
    public class CharacterJoint : Joint
    {
    }
}
