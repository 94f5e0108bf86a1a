// Stand-in for Steamworks.SteamUtils (Steamworks.NET): the running app's id.
namespace Steamworks
{
    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return AppId_t.FeedAndGrowFish;
        }
    }
}
