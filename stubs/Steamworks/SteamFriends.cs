// Stand-in for Steamworks.SteamFriends (Steamworks.NET): the persona name from a setting.
using System;

namespace Steamworks
{
    public static class SteamFriends
    {
        /// <summary>The environment variable STEAM_PERSONA, or "Player" when it is unset or blank.</summary>
        public static string GetPersonaName()
        {
            string name = Environment.GetEnvironmentVariable("STEAM_PERSONA");
            return string.IsNullOrWhiteSpace(name) ? "Player" : name;
        }
    }
}
