// Stand-in for UnityEngine.Cursor and CursorLockMode (Unity engine): keeps what is set on it.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState { get; set; }
    }

    public enum CursorLockMode
    {
        None = 0
    }
}
