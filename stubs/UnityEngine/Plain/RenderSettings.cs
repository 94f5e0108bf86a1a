// Stand-in for UnityEngine.RenderSettings (Unity engine): keeps what is set on it.
namespace UnityEngine
{
    public static class RenderSettings
    {
        public static Color ambientLight { get; set; }

        public static Material skybox { get; set; }
    }
}
