// Stand-in for Steamworks.NET with no Steam client: the launch check refuses (RestartAppIfNecessary is true), and
// the stats and apps calls answer as Steam does when it is not initialised: false, nothing installed, no progress.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() => m_AppId.ToString();
    }

    public struct GameOverlayActivated_t { public byte m_bActive; }
    public struct DlcInstalled_t { }

    public class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        static readonly List<Callback<T>> s_Registered = new List<Callback<T>>();
        readonly DispatchDelegate m_Func;
        Callback(DispatchDelegate func) { m_Func = func; }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            s_Registered.Add(callback);
            return callback;
        }

        /// <summary>Host side: Steam never calls back here, so only the host can raise a callback.</summary>
        public static void Dispatch(T param) { foreach (var c in s_Registered.ToArray()) c.m_Func(param); }
    }

    public static class SteamAPI
    {
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) => true;
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => false;
        public static bool StoreStats() => false;
        public static bool ResetAllStats(bool bAchievementsToo) => false;
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        public static bool SetAchievement(string pchName) => false;
    }

    public static class SteamApps
    {
        public static bool BIsDlcInstalled(AppId_t appID) => false;
        public static void InstallDLC(AppId_t nAppID) { }
        public static bool GetDlcDownloadProgress(AppId_t nAppID, out ulong punBytesDownloaded, out ulong punBytesTotal)
        {
            punBytesDownloaded = punBytesTotal = 0;
            return false;
        }
    }
}
