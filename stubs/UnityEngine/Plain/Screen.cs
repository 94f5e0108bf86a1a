// Stand-in for UnityEngine.Screen and Resolution (Unity engine): keeps the size, mode and list of
// resolutions; SetResolution changes the kept values.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; set; }

        /// <summary>The supported resolutions (the setter is for the host only; Unity lacks it).</summary>
        public static Resolution[] resolutions { get; set; } = { new Resolution { width = 1920, height = 1080, refreshRate = 60 } };

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }
    }
}
