// Stand-in for UnityEngine.Motion and AnimationClip (Unity engine): plain assets.
namespace UnityEngine
{
    public class Motion : Object
    {
    }

    public class AnimationClip : Motion
    {
    }
}
