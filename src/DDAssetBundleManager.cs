/*
 * Loads Unity asset bundles from disk and caches them by name in a static dictionary. The static
 * constructor chooses search roots from DDUnity.platform and DDUnity.isEditor, so both must be set
 * before first use. Paths are resolved by trying the roots from last to first. Loading, either
 * synchronous or as a coroutine, first loads every dependency that the "AssetBundles" manifest
 * lists. Instancing loads the bundle, resolves the asset name and returns a copy, while unloading
 * drops cache entries and can recurse into dependencies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Lanreto
{
    public class DDAssetBundleManager
    {
        /// <summary>
        /// GetBundlePath searches later entries first, so a file under the last root wins over the
        /// same name under an earlier one.
        /// </summary>
        private static string[] rootPaths = new string[] {}; 
        private static AssetBundleManifest manifest = null;
        /// <summary>
        /// Keyed by the bundle name as passed in. LoadBundle and LoadBundleAsync add entries, and
        /// UnloadBundle removes them.
        /// </summary>
        private static Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Runs on first use of the class, so any later change to DDUnity.platform or isEditor does
        /// not alter rootPaths.
        /// </summary>
        static DDAssetBundleManager()
        {
            initialize();
        }

        public static string GetEditorOutputPath(DDUnity.Platform platform)
        {
            // No separator is added after dataPath; for example, ".../Assets" on Android becomes
            // ".../AssetsBundles/android/AssetBundles".
            return Application.dataPath + "Bundles/" + platform.ToString().ToLower() + "/AssetBundles";
        }

        private static void initialize()
        {
            switch (DDUnity.platform)
            {
                case DDUnity.Platform.Ios:
                    rootPaths = new string[] {Application.streamingAssetsPath, DDFile.getResDir() + "/AssetBundles"};
                    break;
                case DDUnity.Platform.Android:
                    rootPaths = new string[] { Application.streamingAssetsPath, DDFile.getResDir() + "/AssetBundles" };
                    break;
                // In the editor this matches GetEditorOutputPath. Otherwise dataPath is cut at
                // "/proj." and "/Assets" is appended, so "/x/proj.win/Data" on Windows gives
                // "/x/AssetsBundles/windows/AssetBundles". If "/proj." is absent or at index 0,
                // dataPath is used unchanged.
                default:
                    if(DDUnity.isEditor) {
                        rootPaths = new string[] { Application.dataPath + "Bundles/" + DDUnity.platform.ToString().ToLower() + "/AssetBundles" };
                    }else{
                        int androidIdx = Application.dataPath.IndexOf("/proj.");
                        string androidProjectPath = androidIdx > 0 ? Application.dataPath.Substring(0, androidIdx) + "/Assets" : Application.dataPath;
                        rootPaths = new string[] { androidProjectPath + "Bundles/" + DDUnity.platform.ToString().ToLower() + "/AssetBundles" };
                    }
                    break;
            }
            foreach(string p in rootPaths)
            {
                DDLog.debug("DDAssetBundleManager rootPaths:" + p);
            }
        }

        /// <summary>
        /// Walks from the last root to the first and stops at the first existing file. The first
        /// root is returned without any existence check, so with roots [S, R] and no file under R
        /// the result is S + "/" + name.
        /// </summary>
        public static String GetBundlePath(string name)
        {
			String ret = "";
			int n = rootPaths.Length;
			while ((--n) >= 0)
			{
				ret = rootPaths[n] + "/" + name;
				if (n == 0 || File.Exists(ret))
				{
					break;
				}
			}
			return ret;
        }

        public static string GetBundleUrl(string name)
        {
            String path = GetBundlePath(name);
            if (path.StartsWith("jar"))
            {
                return path;
            }
            else
            {
                return "file://" + path;
            }
        }

        /// <summary>
        /// Loaded lazily from the bundle named "AssetBundles" and kept for later calls. If the file
        /// is missing, null is returned and the check runs again on the next call.
        /// </summary>
        public static AssetBundleManifest GetManifest()
        {
            if (manifest == null)
            {
                if (File.Exists(GetBundlePath("AssetBundles")))
                {
                    AssetBundle rb = AssetBundle.LoadFromFile(GetBundlePath("AssetBundles"));
                    manifest = (AssetBundleManifest)rb.LoadAsset("AssetBundleManifest");
                }
            }
            return manifest;
        }

        private static string[] GetAllDependencies(string bundleName)
        {
            if (GetManifest() == null)
            {
                // Without a manifest there are no dependencies, so a bundle loads on its own.
                return new string[] {};
            }
            return manifest.GetAllDependencies(bundleName);
        }

        public static AssetBundle GetBundle(string name)
        {
            if (assetBundles.ContainsKey(name))
            {
                return assetBundles[name];
            }
            return null;
        }

        /// <summary>
        /// Dependencies are unloaded recursively only when withDependencies is true; loaded
        /// objects are kept because Unload(false) is used.
        /// </summary>
        public static void UnloadBundle(string name, Boolean withDependencies = false)
        {
            AssetBundle bundle = GetBundle(name);
            if(bundle != null)
            {
                bundle.Unload(false);
                assetBundles.Remove(name);
            }

            if (!withDependencies)
            {
                return;
            }
            // Each dependency's own call asks the manifest again. Names already removed are
            // skipped, because GetBundle returns null for them.
            string[] deps = GetAllDependencies(name);
            foreach (string depName in deps)
            {
                UnloadBundle(depName, withDependencies);
            }
        }

        /// <summary>
        /// Dependencies load depth-first before the cache check, so the manifest is queried even
        /// when the bundle is already cached. A failed load logs an error, caches nothing and
        /// returns null, so the next call tries again.
        /// </summary>
        public static AssetBundle LoadBundle(string name)
        {
            string[] deps = GetAllDependencies(name);
            foreach (string depName in deps)
            {
                LoadBundle(depName);
            }
            AssetBundle ret = GetBundle(name);
			if (ret != null)
			{
                return ret;
			}
			DDLog.debug("DDAssetBundleManager.LoadBundle " + name + " start");
			ret = AssetBundle.LoadFromFile(GetBundlePath(name));
            if (ret != null)
            {
                DDLog.debug("DDAssetBundleManager.LoadBundle " + name);
                assetBundles[name] = ret;
            }
            else
            {
                DDLog.error("DDAssetBundleManager.LoadBundle " + name + " is null.");
            }
			return ret;
        }

        /// <summary>
        /// Coroutine form that yields each dependency's coroutine in turn, then the load request,
        /// then the bundle (or null) as its last value. Under StartCoroutine, yielding a nested
        /// enumerator waits for it to finish.
        /// </summary>
        public static IEnumerator LoadBundleAsync(string name)
        {
			string[] deps = GetAllDependencies(name);
			foreach (string depName in deps)
			{
                yield return DDAssetBundleManager.LoadBundleAsync(depName);
			}

			AssetBundle ret = GetBundle(name);
			if (ret != null)
			{
                yield return ret;
			}
            else
            {
				DDLog.debug("DDAssetBundleManager.LoadBundleAsync " + name + " start");
				var request = AssetBundle.LoadFromFileAsync(GetBundlePath(name));
            	// Waits until the async request completes; only then is request.assetBundle read.
            	yield return request;
            	ret = request.assetBundle;
            	if (ret != null)
            	{
					DDLog.debug("DDAssetBundleManager.LoadBundleAsync " + name);
					assetBundles[name] = ret;
            	}
            	else
            	{
                	DDLog.error("DDAssetBundleManager.LoadBundleAsync " + name + " is null.");
            	}
                yield return ret;
            }
        }

        public static UnityEngine.Object InstanceAsset(string bundleName, string assetName)
        {
			return InstanceAsset(bundleName, assetName, typeof(UnityEngine.Object));
        }

        public static T InstanceAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
        {
			return (T)InstanceAsset(bundleName, assetName, typeof(T));
        }

        /// <summary>
        /// Returns null if the bundle cannot be loaded or the asset is not found. Otherwise it
        /// returns an instantiated copy rather than the object stored in the bundle.
        /// </summary>
        public static UnityEngine.Object InstanceAsset(string bundleName, string assetName, System.Type type)
        {
			LoadBundle(bundleName);


			AssetBundle b = GetBundle(bundleName);
            if (b == null)
			{
				return null;
			}
			UnityEngine.Object t = assetBundles[bundleName].LoadAsset(fullAssetName(assetBundles[bundleName], assetName), type);
			if (t == null)
			{
				DDLog.error("DDAssetBundleManager.InstanceAsset " + bundleName + ", " + assetName + " is null.");
                return null;
			}
			return UnityEngine.Object.Instantiate(t);
        }

        /// <summary>
        /// Names without "/" and names starting with "assets/" pass through unchanged. Otherwise
        /// each bundle asset name, minus its extension, is checked for ending with the lowercased
        /// name. For example, "ui/panel" matches "assets/res/ui/panel.prefab". The first match is
        /// returned, or the original name if none matches.
        /// </summary>
        private static string fullAssetName(AssetBundle bundle, string assetName)
        {
            if (assetName.IndexOf("/") < 0)
            {
                return assetName;
            }
            string lowerName = assetName.ToLower();
            if (assetName.StartsWith("assets/"))
            {
                return assetName;
            }
            foreach (string name in bundle.GetAllAssetNames())
            {
                string lowerFullName = name.ToLower();
                int i = lowerFullName.LastIndexOf(".");
                if (i > 0)
                {
                    lowerFullName = name.Substring(0, i);
                }
                if (lowerFullName.EndsWith(lowerName))
                {
                    DDLog.debug("DDAssetBundleManager.fullAssetName " + bundle.name + "  " + assetName + " -> " + name);
                    return name;
                }
            }
            return assetName;
        }

        public static IEnumerator InstanceAssetAsync(string bundleName, string assetName)
        {
			return InstanceAssetAsync(bundleName, assetName, typeof(UnityEngine.Object));
        }

		/// <summary>
		/// On success the last value yielded is the new instance. If the bundle or asset is
		/// missing, the coroutine ends after the load step without yielding one.
		/// </summary>
		public static IEnumerator InstanceAssetAsync(string bundleName, string assetName, Type type)
		{
			yield return DDAssetBundleManager.LoadBundleAsync(bundleName);

			AssetBundle b = GetBundle(bundleName);
			if (b == null)
			{
                yield break;
			}

			UnityEngine.Object t = assetBundles[bundleName].LoadAsset(fullAssetName(assetBundles[bundleName], assetName), type);
			if (t == null)
			{
				DDLog.error("DDAssetBundleManager.InstanceAsset " + bundleName + ", " + assetName + " is null.");
                yield break;
			}
		    yield return UnityEngine.Object.Instantiate(t);
		}

        /// <summary>
        /// The scene load starts only after the bundle and its dependencies have finished loading.
        /// </summary>
        public static IEnumerator LoadSceneAsync(string bundleName, string sceneName)
        {
            yield return DDAssetBundleManager.LoadBundleAsync(bundleName);
            yield return UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
        }
    }
}
