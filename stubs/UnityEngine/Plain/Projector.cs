// Stand-in for UnityEngine.Projector (Unity engine): keeps what is set on it.
namespace UnityEngine
{
    public class Projector : Behaviour
    {
        public float orthographicSize { get; set; } = 2f;
    }
}
