// Stand-in for UnityEngine.Application (Unity engine): the player is always playing; Quit asks the
// host to end, OpenURL records the address.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Host only: every address given to OpenURL, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static string persistentDataPath
        {
            get { return System.IO.Directory.GetCurrentDirectory(); }
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL " + url);
        }
    }
}
