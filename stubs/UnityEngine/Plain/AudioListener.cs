// Stand-in for UnityEngine.AudioListener (Unity engine): a plain component.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
