// Stand-in for the Unity engine: the app's folders, quit, the console, time, audio and scenes.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string persistentDataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "persistent"); } }

        public static void Quit()
        {
            // Only prints a line and returns, where Unity's Application.Quit ends the running
            // player.
            Console.WriteLine("Application.Quit");
        }
    }

    public class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class Time
    {
        public static float timeScale = 1;
    }

    public class AudioListener
    {
        public static bool pause = false;
    }

    public class AsyncOperation
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public class SceneManager
    {
        private static Scene active = new Scene { name = "" };

        public static Scene GetActiveScene()
        {
            return active;
        }

        // There are no scene files: the named scene just becomes the active one.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            active = new Scene { name = sceneName };
            return new AsyncOperation();
        }
    }
}

namespace AOT
{
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}
