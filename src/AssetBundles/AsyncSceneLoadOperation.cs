/*
 * Gives one isDone and progress pair for a scene load, whether it came from a plain AsyncOperation
 * or from an AssetBundleLoadOperation. Each constructor sets only one field. Both getters read the
 * scene operation when it is set and otherwise fall back to the bundle operation.
 */
using UnityEngine;

namespace AssetBundles
{
    public class AsyncSceneLoadOperation
    {
        private readonly AsyncOperation        m_SceneOperation;
        private readonly AssetBundleLoadOperation m_BundleOperation;

        public AsyncSceneLoadOperation(AsyncOperation sceneOperation)
        {
            m_SceneOperation = sceneOperation;
        }

        public AsyncSceneLoadOperation(AssetBundleLoadOperation bundleOperation)
        {
            m_BundleOperation = bundleOperation;
        }

        public bool isDone
        {
            get
            {
                // A null scene operation means the bundle constructor was used. If that
                // constructor was given null as well, these getters throw.
                if (m_SceneOperation == null)
                    return m_BundleOperation.IsDone();
                else
                    return m_SceneOperation.isDone;
            }
        }

        public float progress
        {
            get
            {
                if (m_SceneOperation == null)
                    return m_BundleOperation.GetProgress();
                else
                    return m_SceneOperation.progress;
            }
        }
    }
}
