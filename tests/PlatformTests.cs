/*
 * Tests the SDK's platform helpers (logging, file roots, sprites, the device screen, locale, the
 * native bridge and the Unity platform summary) with the engine started by the constructor. Device
 * answers are set as environment values that the native side reads, and printed text is compared
 * through Engine.Capture. Tests that change the global log level put it back in finally, since
 * later tests share it.
 */
using System.IO;
using Xunit;

namespace Lanreto.Tests
{
    public class PlatformTests
    {
        public PlatformTests()
        {
            Engine.Start();
        }

        [Fact]
        public void LogDropsMessagesBelowTheLevelAndPrefixesTheRest()
        {
            DDLog.Level before = DDLog.level;
            // At Warn, info is dropped and warn and error pass.
            DDLog.level = DDLog.Level.Warn;
            try
            {
                string output = Engine.Capture(() =>
                {
                    DDLog.info("quiet");
                    DDLog.warn("loud");
                    DDLog.error("louder");
                });

                Assert.DoesNotContain("quiet", output);
                // Each kept line is a timestamp, then the level padded to five characters in
                // brackets, then the message; the output ends right after the error line.
                Assert.Matches(@"^\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d \[ WARN\] loud\n.* \[ERROR\] louder\n$", output);
                Assert.False(DDLog.isInfoEnabled());
                // Fatal lies above Warn, so it is enabled.
                Assert.True(DDLog.isEnabled(DDLog.Level.Fatal));
            }
            finally
            {
                DDLog.level = before;
            }
        }

        [Fact]
        public void NativeLogLinesArePrintedWhateverTheLevel()
        {
            DDLog.Level before = DDLog.level;
            DDLog.level = DDLog.Level.Fatal;
            try
            {
                string output = Engine.Capture(() => Ant.DDAnt.setServerAddress("localhost:810"));

                // Even at Fatal the native line is printed, and it is the only line.
                Assert.Equal("lanreto: DDAnt_setServerAddress localhost:810\n", output);
            }
            finally
            {
                DDLog.level = before;
            }
        }

        [Fact]
        public void FilesAreUnderTheNativeRootAndSpritesTakeTheImagesSize()
        {
            string root = Directory.CreateTempSubdirectory().FullName;
            Engine.setenv("LANRETO_ROOT", root, 1);
            // Each directory is expected under the root read from LANRETO_ROOT.
            Assert.Equal(root, DDFile.getRoot());
            Assert.Equal(root + "/ddres", DDFile.getResDir());
            Assert.Equal(root + "/ddata", DDFile.getDataDir());
            Assert.Equal(root + "/ddcache", DDFile.getCacheDir());

            // A PNG's signature and header: 3 pixels wide, 5 high.
            byte[] png = { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 3, 0, 0, 0, 5, 8, 6, 0, 0, 0 };
            File.WriteAllBytes(root + "/icon.png", png);
            UnityEngine.Sprite sprite = DDFile.LoadSprite(root + "/icon.png");

            // The sprite's rect is expected to take the 3 by 5 size from the header, with the
            // pivot at the centre.
            Assert.Equal(3, sprite.rect.width);
            Assert.Equal(5, sprite.rect.height);
            Assert.Equal(0.5f, sprite.pivot.x);
        }

        [Fact]
        public void DeviceScreenComesFromNative()
        {
            Engine.setenv("LANRETO_SCREEN", "2436,1125", 1);
            Engine.setenv("LANRETO_SAFE_AREA", "0.05,0,0.9,1", 1);
            Engine.setenv("LANRETO_DEVICE", "iphonex", 1);

            // 2436 wide by 1125 high makes the screen landscape.
            Assert.Equal(2436, DDDevice.getDeviceScreenSize().x);
            Assert.True(DDDevice.isDeviceScreenLandscape());
            Assert.False(DDDevice.isDeviceScreenPortrait());
            // The width is the third value of LANRETO_SAFE_AREA.
            Assert.Equal(0.9f, DDDevice.getSafeAreaInNDC().width);
            Assert.True(DDDevice.isAppleIPhoneX());
            Assert.False(DDDevice.isAppleIPad());
        }

        [Fact]
        public void LocaleGivesNativesMessage()
        {
            Assert.Equal("Hello", DDLocale.getPlainMessage("hello"));
        }

        [Fact]
        public void BridgeCallsCrossBothWays()
        {
            string output = Engine.Capture(() => DDGlobal.Test());

            // The bridge test prints the a and b values and the string round trip.
            Assert.Contains("a:1 b:2\n", output);
            Assert.Contains("StringHelper.CreateString aaa\nwrapString: aaa -> kkkkk\n", output);
            // Checked over all output since the run began, so no call has ever printed the
            // unwrapped form.
            Assert.DoesNotContain("wrapString: aaa -> aaa", Engine.Output);
            Assert.Equal(5, DDGlobal.AddTwoIntegers(2, 3));
            Assert.Equal(4.5f, DDGlobal.AddTwoFloats(1.25f, 3.25f));
            Assert.Equal("lanreto stand-in 1.0", DDGlobal.lanretoVersion());
        }

        [Fact]
        public void UnitySummaryTellsThePlatform()
        {
            DDUnity.platform = DDUnity.Platform.Ios;
            DDUnity.isEditor = true;
            // The summary gains ' Editor' only while isEditor is true.
            Assert.Equal("[DDUnity] platform = Ios Editor", DDUnity.summary);
            DDUnity.isEditor = false;
            Assert.Equal("[DDUnity] platform = Ios", DDUnity.summary);
        }
    }
}
