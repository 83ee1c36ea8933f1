// Stands in for Unity's AssetBundleManager sample (namespace AssetBundles): loads bundles from the persistent data folder, where ResourcesManager downloads them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
    // An operation a coroutine can yield on; it finishes once done.
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone(); }
        public void Reset() { }
        public abstract bool IsDone();
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        /// <summary>
        /// Counts as done at once: no manifest is read, unlike the Unity sample, whose Initialize
        /// loads the AssetBundleManifest first.
        /// </summary>
        public override bool IsDone() { return true; }
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        readonly UnityEngine.Object asset;
        public string Error { get; private set; }

        public AssetBundleLoadAssetOperation(UnityEngine.Object loaded, string error)
        {
            asset = loaded;
            Error = error;
        }

        readonly int frame = Time.frameCount;

        // The asset is ready on the next frame, as an asynchronous load is.
        public override bool IsDone() { return Time.frameCount > frame; }
        public T GetAsset<T>() where T : UnityEngine.Object { return asset as T; }
    }

    public class AssetBundleManager : MonoBehaviour
    {
        static readonly Dictionary<string, AssetBundle> loaded = new Dictionary<string, AssetBundle>();

        public static AssetBundleLoadManifestOperation Initialize()
        {
            if (GameObject.Find("AssetBundleManager") == null)
            {
                new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
            }
            return new AssetBundleLoadManifestOperation();
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            AssetBundle bundle;
            // Only the named bundle is loaded, from persistentDataPath. The Unity sample also
            // loads that bundle's dependencies.
            if (!loaded.TryGetValue(assetBundleName, out bundle) || bundle == null)
            {
                string path = Application.persistentDataPath + "/" + assetBundleName;
                bundle = File.Exists(path) ? AssetBundle.LoadFromFile(path) : null;
                if (bundle == null)
                {
                    loaded.Remove(assetBundleName);
                    string error = "[AssetBundleManager] cannot load bundle " + path;
                    Debug.LogError(error);
                    return new AssetBundleLoadAssetOperation(null, error);
                }
                loaded[assetBundleName] = bundle;
            }
            UnityEngine.Object asset = bundle.LoadAsset(assetName, type);
            return new AssetBundleLoadAssetOperation(asset, asset == null ? "There is no asset with name " + assetName + " in " + assetBundleName : null);
        }

        public static void UnloadAssetBundle(string assetBundleName)
        {
            AssetBundle bundle;
            // Unloads on the first call, while the Unity sample counts references for each loaded
            // bundle.
            if (loaded.TryGetValue(assetBundleName, out bundle))
            {
                loaded.Remove(assetBundleName);
                if (bundle != null)
                {
                    bundle.Unload(false);
                }
            }
        }
    }
}
