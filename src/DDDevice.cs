/*
 * Reads the screen size, the safe area and device-model checks from native code, which fills float
 * arrays passed in by the caller.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Lanreto
{
    public class DDDevice
    {
        //屏幕
        [DllImport("lanreto", EntryPoint = "DDDeviceScreen_getDeviceScreenSize")]
        private static extern void _getDeviceScreenSize(float[] size);
        [DllImport("lanreto", EntryPoint = "DDDeviceScreen_getSafeAreaInNDC")]
        private static extern void _getSafeAreaInNDC(float[] rect);

        //设备
        [DllImport("lanreto", EntryPoint = "DDDevice_isAppleIPad")]
        public static extern bool isAppleIPad();

        [DllImport("lanreto", EntryPoint = "DDDevice_isAppleIPhoneX")]
        public static extern bool isAppleIPhoneX();

        //屏幕尺寸 (width, height) 像素数
        public static Vector2 getDeviceScreenSize(bool portrait = true)
        {
            // Native code writes the width into index 0 and the height into index 1, both in
            // pixels.
            float[] frame = new float[2];
            _getDeviceScreenSize(frame);
            return new Vector2(frame[0], frame[1]);
        }

        public static bool isDeviceScreenPortrait()
        {
            Vector2 v = getDeviceScreenSize();
            // A square screen counts as portrait because the test is <=; for example, 1080x1080
            // gives true.
            return v.x <= v.y;
        }

        public static bool isDeviceScreenLandscape()
        {
            return !isDeviceScreenPortrait();
        }

        public static Rect getSafeAreaInNDC()
        {
            // The four floats filled by native code become the Rect's x, y, width and height, in
            // that order.
            float[] frame = new float[4];
            _getSafeAreaInNDC(frame);
            return new Rect(frame[0], frame[1], frame[2], frame[3]);
        }
    }
}
