// Stand-in for SteamManager (the Steamworks.NET sample script): the sign-in stand-in is always initialized.

/// <summary>
/// Always initialized. Reading <see cref="Initialized"/> also delivers queued Steam callbacks, as
/// the real SteamManager does each frame by calling SteamAPI.RunCallbacks.
/// </summary>
public static class SteamManager
{
    public static bool Initialized
    {
        get
        {
            Steamworks.SteamAPI.RunCallbacks();
            return true;
        }
    }
}
