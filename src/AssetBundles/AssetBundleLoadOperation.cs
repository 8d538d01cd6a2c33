/*
 * Defines asset bundle load operations as enumerators that a coroutine can yield on. MoveNext
 * keeps returning true until IsDone, and Current is always null, so each step only waits.
 * Subclasses supply Update and IsDone. The simulation variant is finished at once and hands back
 * an object given to it up front. The manifest variant throttles its polling and, once the request
 * finishes, publishes the manifest to AssetBundleManager.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object            Current
        {
            get
            {
                return null;
            }
        }

        public bool       MoveNext ()
        {
            return !IsDone ();
        }

        public void       Reset    ()
        {}

        abstract public bool Update   ();

        abstract public bool IsDone   ();

        /// <summary>
        /// Operations that do not override this always report 100.
        /// </summary>
        public virtual float    GetProgress ()
        {
            return 100f;
        }
    }

    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        abstract public T       GetAsset<T> () where T : UnityEngine.Object;
    }

    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        UnityEngine.Object      m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            // Returns null when the stored object is not a T, instead of throwing.
            return m_SimulatedObject as T;
        }

        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    {
        public event Action CompleteCallback;
        int frameSkipper;

        public AssetBundleLoadManifestOperation(string bundleName, string assetName, Type type)
        : base (bundleName, assetName, type)
        {
        }

        public override bool Update()
        {
            // Only every fourth call does any work. Calls 1 to 3 raise the counter and return
            // true; call 4 pushes it past 3, resets it and polls the request.
            frameSkipper++;
            if (frameSkipper > 3)
            {
                frameSkipper = 0;
                base.Update();
                if (m_Request != null && m_Request.isDone)
                {
                    AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                    if (CompleteCallback != null)
                    {
                        CompleteCallback();
                        // Cleared after it fires, so subscribers run once even if Update is called
                        // again.
                        CompleteCallback = null;
                    }
                    // False is returned only after the manifest has been stored; every other path
                    // returns true.
                    return false;
                }
            }
            return true;
        }
    }
}
