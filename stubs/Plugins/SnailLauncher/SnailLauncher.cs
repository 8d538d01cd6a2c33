// Stand-in for the Snail launcher SDK (SnailLauncherSDK_CS) with no launcher here: loading its libraries fails,
// so does the launcher lookup and start; the status callback is never called.
using System;
using UnityEngine;

namespace SnailLauncherSDK_CS
{
    public enum E_InitResult_CS { LOAD_LIBRARIES_FAILED = 1 }
    public enum E_StartLauncher_Result_CS { LAUNCHER_NOT_FOUND = 1 }
    public enum EStatusCheck_CS { STATUS_CHECK_COMMON_SERVER_SHUTDOWN, STATUS_CHECK_GAME_SERVER_SHUTDOWN }

    public static class SnailLauncher_CS
    {
        public static E_InitResult_CS LoadLibraries(string directory)
        {
            Debug.LogWarning("Snail launcher libraries not found in " + directory);
            return E_InitResult_CS.LOAD_LIBRARIES_FAILED;
        }
        public static bool GetLauncher() => false;
        public static E_StartLauncher_Result_CS startLauncherStoneW(string gameName, int gameId, string launcherPath, Action<EStatusCheck_CS> statusCheck) =>
            E_StartLauncher_Result_CS.LAUNCHER_NOT_FOUND;
        // No launcher was started, so there is nothing to report to or to free.
        public static void ReportPlayTheGameTimeReachCycle(int cycle) { }
        public static void FreeLaunchInstance() { }
        public static void Shutdown() { }
    }
}
