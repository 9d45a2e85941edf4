// Stand-in for the Unity engine: an asset bundle file is plain text, one asset path a line; the
// manifest bundle "AssetBundles" holds lines "bundle: dep1 dep2".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private List<string> lines;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            return new AssetBundle { name = Path.GetFileName(path), lines = File.ReadAllLines(path).Where(l => l.Length > 0).ToList() };
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            // The bundle is read before this returns, so the request is finished at once, where
            // Unity's request completes over later frames.
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path) };
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public Object LoadAsset(string name, Type type)
        {
            if (this.name == "AssetBundles" && name == "AssetBundleManifest")
            {
                return new AssetBundleManifest(lines);
            }
            string path = lines.Find(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(p), name, StringComparison.OrdinalIgnoreCase));
            // Only a type that Object itself converts to passes, so asking for a subclass gives
            // null, where Unity returns a matching asset of that type.
            if (path == null || !type.IsAssignableFrom(typeof(Object)))
            {
                return null;
            }
            return new Object { name = Path.GetFileNameWithoutExtension(path) };
        }

        public string[] GetAllAssetNames()
        {
            return lines.Select(l => l.ToLower()).ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            lines.Clear();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        private List<string> lines;

        internal AssetBundleManifest(List<string> lines)
        {
            this.lines = lines;
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            string line = lines.Find(l => l.StartsWith(assetBundleName + ":"));
            return line == null ? new string[] { } : line.Substring(assetBundleName.Length + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
