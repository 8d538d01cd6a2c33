// Stand-in for the game's copy of Steamworks.NET's SteamManager helper (static Init(AppId_t), Initialized):
// there is no Steam client to start, so Init logs the failure and Initialized stays false.
using Steamworks;
using UnityEngine;

public static class SteamManager
{
    public static bool Initialized { get; }

    public static void Init(AppId_t appId) =>
        Debug.LogWarning("[Steamworks.NET] SteamAPI_Init() failed for app " + appId + ": Steam is not running.");
}
