// Stand-in for the AssetBundle Manager sample's asset load: once the manager has the bundle, the asset loads from
// it asynchronously; a bundle that cannot be loaded ends the operation with its error.
using System;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        readonly string m_AssetBundleName, m_AssetName;
        readonly Type m_Type;
        string m_DownloadingError;
        protected AssetBundleRequest m_Request;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public override T GetAsset<T>() => m_Request?.asset as T;

        /// <summary>True while it waits for the bundle.</summary>
        public override bool Update()
        {
            if (m_Request != null) return false;
            var bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
            if (!bundle) return true;
            m_Request = bundle.LoadAssetAsync(m_AssetName, m_Type);
            return false;
        }

        public override bool IsDone() => m_Request == null ? m_DownloadingError != null : m_Request.isDone;
    }
}
