/*
 * Maps the running platform to the folder name used for asset bundle builds under
 * AssetBundlesOutputPath.
 */
using UnityEngine;

namespace AssetBundles
{
    public class Utility
    {
        public const string AssetBundlesOutputPath = "builds/AssetBundles";

        public static string GetPlatformName()
        {
            return GetPlatformForAssetBundles(Application.platform);
        }

        public static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                case RuntimePlatform.LinuxPlayer:
                    return "Linux";
                // Add more build targets for your own.
                default:
                    // Every other platform, including the editor and mobile players, yields null,
                    // so callers building a path from this must handle that.
                    return null;
            }
        }
    }
}
