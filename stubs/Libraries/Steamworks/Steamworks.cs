// Stand-in for Steamworks.NET (SteamAPI, SteamApps, AppId_t): there is no Steam client here,
// so Init never succeeds and no app is owned.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool Init() { return false; }
    }

    public static class SteamApps
    {
        public static bool BIsSubscribedApp(AppId_t appId) { return false; }
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
    }
}
