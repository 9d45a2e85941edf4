/*
 * Tests the asset bundle manager on an Android layout built once in a temporary folder, with
 * plain-text bundle files under streaming assets and the native resource folder, and 'hero'
 * present in both. The static constructor first records how hero loads while there is no manifest,
 * then writes the manifest that makes 'common' a dependency of hero, a and b. Walk drives the
 * coroutine forms at once so their results can be compared with the plain calls.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Lanreto.Tests
{
    public class AssetBundleTests
    {
        // Android's roots: streaming assets first, then the native resource folder.
        private static string first, later;
        /// <summary>
        /// Set before the manifest file exists, and only checked later by a test.
        /// </summary>
        private static bool heroAloneWithoutManifest;

        static AssetBundleTests()
        {
            Engine.Start();
            string top = Directory.CreateTempSubdirectory().FullName;
            // Application.streamingAssetsPath is built from the current directory, so this puts
            // the first root under the temporary folder.
            Directory.SetCurrentDirectory(top);
            Engine.setenv("LANRETO_ROOT", top, 1);
            first = Directory.CreateDirectory(Application.streamingAssetsPath).FullName;
            later = Directory.CreateDirectory(top + "/ddres/AssetBundles").FullName;
            // The first root's hero holds only a dummy line; the tests expect hero to be taken
            // from the later root.
            File.WriteAllText(first + "/hero", "stale\n");
            File.WriteAllText(later + "/hero", "Assets/Prefabs/Hero.prefab\nassets/sounds/hero.wav\n");
            File.WriteAllText(first + "/common", "assets/materials/skin.mat\n");
            File.WriteAllText(first + "/a", "assets/a.prefab\n");
            File.WriteAllText(first + "/b", "assets/b.prefab\n");
            // Android outside the editor selects the two roots named above.
            DDUnity.platform = DDUnity.Platform.Android;
            DDUnity.isEditor = false;

            heroAloneWithoutManifest = DDAssetBundleManager.LoadBundle("hero") != null && DDAssetBundleManager.GetBundle("common") == null;
            // Unloaded so that each test finds hero uncached, now with the manifest in place.
            DDAssetBundleManager.UnloadBundle("hero");
            File.WriteAllText(first + "/AssetBundles", "hero: common\na: common\nb: common\n");
        }

        /// <summary>Walks a coroutine as the engine does, nested ones first; gives its own last value.</summary>
        private static object Walk(IEnumerator coroutine)
        {
            object last = null;
            while (coroutine.MoveNext())
            {
                // A nested coroutine is walked to its end first, and its values never become this
                // one's result.
                if (coroutine.Current is IEnumerator nested)
                {
                    Walk(nested);
                }
                else
                {
                    last = coroutine.Current;
                }
            }
            // Null when the coroutine yielded nothing of its own.
            return last;
        }

        [Fact]
        public void BundleLoadsWithItsDependencyAndInstancesAssets()
        {
            AssetBundle hero = DDAssetBundleManager.LoadBundle("hero");

            Assert.Same(hero, DDAssetBundleManager.GetBundle("hero"));
            Assert.NotNull(DDAssetBundleManager.GetBundle("common"));
            // A bare name, a partial path and a full path are all expected to find an asset, and
            // Instantiate adds '(Clone)' to the name taken from the file.
            Assert.Equal("Hero(Clone)", DDAssetBundleManager.InstanceAsset("hero", "hero").name);
            Assert.Equal("Hero(Clone)", DDAssetBundleManager.InstanceAsset("hero", "Prefabs/Hero").name);
            Assert.Equal("hero(Clone)", DDAssetBundleManager.InstanceAsset<Object>("hero", "assets/sounds/hero.wav").name);
        }

        [Fact]
        public void BundlesAreFoundCachedOrMissedByTheirRules()
        {
            Assert.True(heroAloneWithoutManifest);
            Assert.Equal(later + "/hero", DDAssetBundleManager.GetBundlePath("hero"));
            Assert.Equal(first + "/common", DDAssetBundleManager.GetBundlePath("common"));
            Assert.Equal("file://" + first + "/none", DDAssetBundleManager.GetBundleUrl("none"));

            Assert.Null(DDAssetBundleManager.LoadBundle("none"));
            Assert.Null(DDAssetBundleManager.GetBundle("none"));
            // The bundle loads but holds no such asset, so null comes back.
            Assert.Null(DDAssetBundleManager.InstanceAsset("hero", "villain"));
        }

        [Fact]
        public void CoroutinesGiveWhatThePlainFormsGive()
        {
            Assert.Equal("hero", ((AssetBundle)Walk(DDAssetBundleManager.LoadBundleAsync("hero"))).name);
            Assert.Equal("Hero(Clone)", ((Object)Walk(DDAssetBundleManager.InstanceAssetAsync("hero", "prefabs/hero"))).name);
            Assert.Null(Walk(DDAssetBundleManager.InstanceAssetAsync("hero", "villain")));

            // Loading a scene through a bundle leaves it as SceneManager's active scene.
            Walk(DDAssetBundleManager.LoadSceneAsync("hero", "Arena"));
            Assert.Equal("Arena", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void UnloadKeepsSharedDependenciesUnlessAsked()
        {
            DDAssetBundleManager.LoadBundle("a");
            DDAssetBundleManager.LoadBundle("b");

            // a and b share the dependency common, so unloading a alone keeps it for b, while
            // unloading b with true drops common as well.
            DDAssetBundleManager.UnloadBundle("a");
            Assert.Null(DDAssetBundleManager.GetBundle("a"));
            Assert.NotNull(DDAssetBundleManager.GetBundle("common"));

            DDAssetBundleManager.UnloadBundle("b", true);
            Assert.Null(DDAssetBundleManager.GetBundle("common"));
        }
    }
}
