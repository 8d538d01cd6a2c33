// Stand-in for the AssetBundle Manager sample's manager, the part src/AssetBundles lacks. Bundles are read from
// StreamingAssets/<platform>/ (none ship here, so the manifest never loads and IsInitialized stays false). A level
// "from a bundle" loads by name through SceneManager, since the host builds every scene by name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public class AssetBundleManager : MonoBehaviour
    {
        static AssetBundleManager s_Instance;
        static AssetBundleManifest s_Manifest;
        static readonly Dictionary<string, AssetBundle> s_Bundles = new Dictionary<string, AssetBundle>();
        static readonly Dictionary<string, string> s_Errors = new Dictionary<string, string>();
        static readonly List<AssetBundleLoadOperation> s_InProgress = new List<AssetBundleLoadOperation>();

        public static AssetBundleManifest AssetBundleManifestObject { set => s_Manifest = value; }
        public static bool IsInitialized => s_Manifest != null;

        /// <summary>Starts loading the platform's manifest bundle; the operation stores it when it is in.</summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            if (!s_Instance)
            {
                s_Instance = new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
                DontDestroyOnLoad(s_Instance.gameObject);
            }
            var operation = new AssetBundleLoadManifestOperation(Utility.GetPlatformName(), "AssetBundleManifest", typeof(AssetBundleManifest));
            s_InProgress.Add(operation);
            return operation;
        }

        /// <summary>The bundle, loaded on first asking; null with the error when it cannot be loaded.</summary>
        internal static AssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (!s_Bundles.TryGetValue(assetBundleName, out var bundle) && !s_Errors.ContainsKey(assetBundleName))
            {
                var path = Path.Combine(Application.streamingAssetsPath, Utility.GetPlatformName() ?? "", assetBundleName);
                bundle = AssetBundle.LoadFromFile(path);
                if (bundle) s_Bundles[assetBundleName] = bundle;
                else s_Errors[assetBundleName] = "Failed to load asset bundle " + assetBundleName + " from " + path;
            }
            s_Errors.TryGetValue(assetBundleName, out error);
            return bundle;
        }

        public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive) =>
            new AssetBundleLoadLevelOperation(levelName, isAdditive);

        void Update()
        {
            foreach (var operation in s_InProgress.ToList())
                if (!operation.Update()) s_InProgress.Remove(operation);
        }
    }

    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        readonly AsyncOperation m_Request;
        public AssetBundleLoadLevelOperation(string levelName, bool isAdditive) =>
            m_Request = SceneManager.LoadSceneAsync(levelName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        public override bool Update() => false;
        public override bool IsDone() => m_Request.isDone;
        public override float GetProgress() => m_Request.progress;
    }
}
