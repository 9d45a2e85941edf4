using Lanreto;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// A game's start: its DDApplication subclass, as it would sit in the game's first scenes.
    /// </summary>
    public class ExampleGame : DDApplication
    {
        protected override void OnApplicationEnter()
        {
            DDApp.initialize(1001, 1, 12034, "userId=10001\nwelcome=Welcome back\ninpromotions=puzzle.png,puzzle_banner.png");
        }

        protected override void OnApplicationStageEnter()
        {
            DDAppInfo.state = DDAppInfo.State.debug;
            DDLog.info("app " + DDAppInfo.getServiceId() + ", channel " + DDAppInfo.getMainChannelId() + "-" + DDAppInfo.getSubChannelId()
                + ", user " + Lanreto.Ant.DDAnt.getUserId() + ": " + DDLocale.getPlainMessage("welcome"));
        }

        public override void onPause()
        {
            DDLog.info("game paused");
        }

        public override void onResume()
        {
            DDLog.info("game resumed");
        }

        public override void onExit()
        {
            DDLog.info("game exits");
        }
    }

    /// <summary>
    /// Plays the engine's part: loads the scenes, wakes and starts the game's object in each, then
    /// sends the avatar frames and lifecycle messages.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            foreach (string scene in new[] { "LogoScene", "MainScene" })
            {
                SceneManager.LoadSceneAsync(scene);
                GameObject game = new GameObject("Game");
                game.AddComponent<ExampleGame>();
                game.SendMessage("Start");
            }

            GameObject avatar = GameObject.Find("DDApplicationAvatar");
            for (int frame = 0; frame < 2; frame++)
            {
                avatar.SendMessage("Update");
                avatar.SendMessage("OnGUI");
            }
            avatar.SendMessage("OnApplicationPause", true);
            avatar.SendMessage("OnApplicationPause", false);
            avatar.SendMessage("OnApplicationQuit");
        }
    }
}
