/*
 * Tests the game-side lifecycle: a DDApplication subclass records every hook it receives, and
 * Avatar plays the engine loading two scenes, each with a fresh game object whose Start is sent.
 * The load runs once per test run, so both tests share its printed output and the
 * DDApplicationAvatar object it leaves behind.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Lanreto.Tests
{
    public class ApplicationTests
    {
        private class Game : DDApplication
        {
            /// <summary>
            /// Static so that the Game objects of both scenes record into one list.
            /// </summary>
            public static List<string> calls = new List<string>();

            protected override void OnApplicationEnter() { calls.Add("enter"); }
            protected override void OnApplicationStageEnter() { calls.Add("stage"); }
            public override void onPause() { calls.Add("pause"); }
            public override void onResume() { calls.Add("resume"); }
            public override void onExit() { calls.Add("exit"); }
        }

        /// <summary>
        /// Null until Avatar first runs, then holds what the two scene loads printed.
        /// </summary>
        private static string started;

        /// <summary>The engine's part: a logo scene, then a game scene, each with the game's object.</summary>
        private static GameObject Avatar()
        {
            // The guard keeps a later test from loading the scenes again, which would add more
            // Game objects and more calls.
            if (started == null)
            {
                started = Engine.Capture(() =>
                {
                    SceneManager.LoadSceneAsync("LogoScene");
                    new GameObject("Game").AddComponent<Game>();
                    GameObject.Find("Game").SendMessage("Start");
                    SceneManager.LoadSceneAsync("Level1");
                    new GameObject("Game").AddComponent<Game>();
                    GameObject.Find("Game").SendMessage("Start");
                });
            }
            return GameObject.Find("DDApplicationAvatar");
        }

        [Fact]
        public void GameEntersOnceAndTheAvatarHandsOnItsLifecycle()
        {
            GameObject avatar = Avatar();
            Assert.Contains("a:1 b:2", started);
            // Start ran in both scenes, yet the stage entry reaches native once.
            Assert.Equal(1, started.Split("lanreto: DDApp_onStageEnter").Length - 1);

            string output = Engine.Capture(() =>
            {
                avatar.SendMessage("OnApplicationPause", true);
                avatar.SendMessage("OnApplicationPause", false);
                avatar.SendMessage("OnApplicationQuit");
            });

            // The two Game objects together record a single enter and stage, and the avatar
            // forwards pause, resume and quit.
            Assert.Equal(new[] { "enter", "stage", "pause", "resume", "exit" }, Game.calls);
            // onExit reports Level1, the scene loaded last.
            Assert.Contains("DDApplication.onExit @Level1", output);
            Assert.Contains("lanreto: DDApp_destroy", Engine.Output);
        }

        [Fact]
        public void DebugBoxShowsOnlyWhileDebug()
        {
            GameObject avatar = Avatar();

            DDAppInfo.state = DDAppInfo.State.debug;
            string debug = Engine.Capture(() => avatar.SendMessage("OnGUI"));
            DDAppInfo.state = DDAppInfo.State.release;
            string release = Engine.Capture(() => avatar.SendMessage("OnGUI"));

            // The box shows the SDK version, service and channel ids, and the user 42 from Props.
            Assert.Equal("lanreto stand-in 1.0\n101 - 12034\nuser: 42\n", debug);
            Assert.Equal("", release);
        }
    }
}
