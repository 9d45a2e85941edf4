/*
 * Tests of the SDK's app calls: each one drives DDApp, DDAppInfo, DDAds or the native bridge and
 * checks either return values or the native lines that Engine.Capture collects. Work that must run
 * on the game's main thread goes through Engine.OnMain, and work queued from elsewhere runs on
 * Engine.Frame. The expected ids and properties come from the first DDApplication start in
 * Engine.Start (service 101, channel 12034, Props), so every test relies on that start having
 * happened.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Lanreto.Tests
{
    public class AppTests
    {
        /// <summary>
        /// xUnit builds a fresh instance for each test, so this runs before every one, but
        /// Engine.Start returns at once after its first run.
        /// </summary>
        public AppTests()
        {
            Engine.Start();
        }

        /// <summary>
        /// Regex.Escape makes the line match literally, so characters such as '&gt;' or '.' are not
        /// pattern syntax; overlapping occurrences count once.
        /// </summary>
        private static int Count(string text, string line)
        {
            return Regex.Matches(text, Regex.Escape(line)).Count;
        }

        [Fact]
        public void InitializeStartsTheSdkOnce()
        {
            // A second initialize with other ids must print nothing and change nothing: the checks
            // below still see service 101 and two in-promotions from Props, whose 'bad' entry is
            // not counted.
            string output = Engine.Capture(() => Engine.OnMain(() => DDApp.initialize(999, 9, 99, "userId=1")));

            Assert.Equal("", output);
            // Output holds everything printed since the run began, so the one marker found is the
            // one from Engine.Start.
            Assert.Equal(1, Count(Engine.Output, "DDApp.initialize >>>"));
            Assert.Equal(DDPlatform.Win32, DDGlobal.platform);
            Assert.Equal(101, DDAppInfo.getServiceId());
            Assert.Equal(2, Ant.InPromotion.getInPromotions().Count);
        }

        [Fact]
        public void AppInfoComesFromNativeSync()
        {
            // 12034 is the channel passed in Engine.Start, and the test expects it split into main
            // channel 12 and sub channel 34.
            Assert.Equal(12034, DDAppInfo.getChannelId());
            Assert.Equal(12, DDAppInfo.getMainChannelId());
            Assert.Equal(34, DDAppInfo.getSubChannelId());
            Assert.Equal("Hello", DDAppInfo.getProperty("hello"));
            // A key that Props lacks gives back the default that was passed in.
            Assert.Equal("none", DDAppInfo.getProperty("missing", "none"));
            // The key exists, so the default 'x' is not used.
            Assert.Equal("Hello", DDAppInfo.getSetting("hello", "x"));

            DDAppInfo.state = DDAppInfo.State.release;
            Assert.Equal(DDAppInfo.State.release, DDAppInfo.state);
        }

        [Fact]
        public void PropsLinesAreParsedByTheirRules()
        {
            // No '=', two '=' and an empty key are skipped; CRLF is trimmed; a later key wins.
            Assert.Equal("-", DDAppInfo.getProperty("noequals", "-"));
            Assert.Equal("-", DDAppInfo.getProperty("two", "-"));
            Assert.Equal("-", DDAppInfo.getProperty("", "-"));
            Assert.Equal("Hello", DDAppInfo.getProperty("hello"));
            Assert.Equal("7", DDAppInfo.getProperty("lives"));
        }

        [Fact]
        public void CallbacksSurviveACollection()
        {
            // The callbacks are registered before a forced full collection, so the calls below
            // pass only if they can still be called after it.
            List<string> calls = new List<string>();
            DDApp.setShareAppCallback((type, result) => calls.Add("share"));
            DDAds.initialize((type, eve) => { });
            Engine.GarbageCollect();

            string output = Engine.Capture(() =>
            {
                Ant.DDAnt.setServerAddress("localhost:810");
                DDApp.shareApp("t", "c");
                // The interstitial is shown on the main thread, and the output must show the SDK
                // pausing and then resuming the game around it.
                Engine.OnMain(() => DDAds.showAd(DDAds.Type.interstitial));
            });

            Assert.Contains("lanreto: DDAnt_setServerAddress localhost:810", output);
            Assert.Contains("DDApp.pause >>>", output);
            Assert.Contains("DDApp.resume >>>", output);
            // Only the share callback records, so a single entry means shareApp answered exactly
            // once.
            Assert.Equal(new[] { "share" }, calls);
        }

        [Fact]
        public void FullScreenAdPausesAndResumesByDefault()
        {
            List<string> seen = new List<string>();
            // Each ad event is recorded with the time scale and audio pause as they stand at that
            // moment.
            DDAds.initialize((type, eve) => seen.Add(eve + " " + Time.timeScale + " " + AudioListener.pause));

            Engine.OnMain(() => DDAds.showAd(DDAds.Type.interstitial));

            // While the ad shows, time is expected to stand at 0 with audio paused; the last
            // event, 'returned', sees 1 and False again.
            Assert.Contains("displayed 0 True", seen);
            Assert.Equal("returned 1 False", seen.Last());
        }

        [Fact]
        public void FullScreenAdCallsTheGamesHandlersOnTheNextFrame()
        {
            List<string> seen = new List<string>();
            DDAds.initialize((type, eve) => seen.Add(eve.ToString()));
            DDApp.SetPauseFunc(() => seen.Add("pause " + DDApp.isInMainThread()));
            DDApp.SetResumeFunc(() => seen.Add("resume " + DDApp.isInMainThread()));
            try
            {
                // Called from the test's own thread, not the engine's main thread.
                DDAds.showAd(DDAds.Type.video);
                // The first five entries are passed over, and the four ad events are expected in
                // this order.
                Assert.Equal(new[] { "display", "displayed", "closed", "returnedWithViewCompleted" }, seen.Skip(5));
                // The game's pause and resume handlers run only when a frame's Update runs queued
                // work, and both then report being on the main thread.
                Engine.Frame();
                Assert.Equal(new[] { "pause True", "resume True" }, seen.Skip(9));
                // Time is back to 1 after the ad.
                Assert.Equal(1, Time.timeScale);
            }
            finally
            {
                // Cleared in finally so that a failed assertion does not leave these handlers in
                // the SDK's static state for later tests.
                DDApp.SetPauseFunc(null);
                DDApp.SetResumeFunc(null);
            }
        }

        [Fact]
        public void RunInMainThreadRunsAtOnceThereAndQueuesFromOtherThreads()
        {
            bool atOnce = false;
            // On the main thread the action runs before runInMainThread returns.
            Engine.OnMain(() => DDApp.runInMainThread(() => atOnce = DDApp.isInMainThread()));
            Assert.True(atOnce);

            bool ran = false;
            bool onMain = false;
            Thread worker = new Thread(() => DDApp.runInMainThread(() => { ran = true; onMain = DDApp.isInMainThread(); }));
            worker.Start();
            worker.Join();
            // From a worker thread the action is only queued: after Join it still has not run, and
            // the next Frame runs it on the main thread.
            Assert.False(ran);
            Engine.Frame();
            Assert.True(onMain);
        }

        [Fact]
        public void DestroyReachesNativeOnceAndExitQuits()
        {
            string output = Engine.Capture(() =>
            {
                DDApp.destroy();
                DDApp.destroy();
                DDApp.exit();
            });

            // Count runs over all output since the run began, not just this capture, so a destroy
            // reached from any other test also uses up the single expected line.
            Assert.Equal(1, Count(Engine.Output, "lanreto: DDApp_destroy"));
            Assert.Contains("Application.Quit", output);
        }

        [Fact]
        public void AppIdentityComesFromNative()
        {
            // The native side reads these environment values when asked, and overwrite 1 replaces
            // values left by earlier tests.
            Engine.setenv("LANRETO_PACKAGE", "org.example.game", 1);
            Engine.setenv("LANRETO_APP_VERSION", "17", 1);

            Assert.Equal("org.example.game", DDApp.getAppPackageName());
            // The version string "17" comes back as the integer 17.
            Assert.Equal(17, DDApp.getAppVersion());
        }

        [Fact]
        public void ShareAppAnswersTheGamesCallback()
        {
            List<string> answers = new List<string>();
            DDApp.setShareAppCallback((type, result) => answers.Add(type + " " + result));

            string output = Engine.Capture(() => DDApp.shareApp("Title", "Come and play"));

            Assert.Contains("lanreto: DDApp_shareApp Title Come and play", output);
            // The callback gets type 1 and result 0 for the one share.
            Assert.Equal(new[] { "1 0" }, answers);
        }

        [Fact]
        public void DeviceRequestsReachNative()
        {
            string output = Engine.Capture(() =>
            {
                DDApp.sendNotification(5, "Come back", 60);
                DDApp.openWebBrowser("https://example.org/help");
                DDApp.evaluateApp();
            });

            Assert.Contains("lanreto: DDApp_sendNotification 5 Come back 60", output);
            // The URL is the only argument given, yet the native line ends in 0, which the SDK
            // adds to the call.
            Assert.Contains("lanreto: DDApp_openWebBrowser https://example.org/help 0", output);
            Assert.Contains("lanreto: DDApp_evaluateApp 0", output);
        }
    }
}
