// Stand-in for SteamManager (the Steamworks.NET sample script): the sign-in stand-in is always
// initialized, and, as the real script does in its Update, Steam callbacks run once a frame.

/// <summary>
/// Always initialized. The first question makes the hidden object whose Update runs the queued
/// Steam callbacks each frame (SteamAPI.RunCallbacks), as the real SteamManager does.
/// </summary>
public static class SteamManager
{
    private static UnityEngine.GameObject _runner;

    public static bool Initialized
    {
        get
        {
            if (_runner == null)
            {
                _runner = new UnityEngine.GameObject("SteamManager");
                _runner.AddComponent<Runner>();
                UnityEngine.Object.DontDestroyOnLoad(_runner);
            }
            return true;
        }
    }

    private class Runner : UnityEngine.MonoBehaviour
    {
        private void Update()
        {
            Steamworks.SteamAPI.RunCallbacks();
        }
    }
}
