/*
 * Bridges ad display to the native library. initialize stores the caller's handler and registers
 * one static callback, which casts the integer pair it receives back to Type and Event before
 * forwarding them. isReady, showAd and hideAd pass enum values as plain integers. Style and
 * Position both travel through the same native style argument, so Style.top and Position.top each
 * send 1.
 */
using System.Runtime.InteropServices;

namespace Lanreto
{
    public class DDAds
    {
        public enum Type
        {
            banner = 1,
            interstitial = 2,
            video = 3,
            splash = 4,
            native = 5,
        }

        public enum Style
        {
            Default = 0, //居中

            top = 1,
            bottom = 2,
            image = 3, // Image
            imageText1 = 4, // Image + Text1
            icon1 = 5,
            icon2 = 6,
        }

		public enum Position
		{
			Default = 0, //居中

			top = 1,
			bottom = 2,
        }

        /// <summary>
        /// Values are grouped by tens: 0 and 1 for setup, the 10s for requests, the 20s for
        /// readiness and display, the 30s for interaction and the 50s for game returns. Each
        /// unnumbered member is the previous value plus one, so requestEnd is 11 and closed is 31.
        /// </summary>
        public enum Event
        {
            uninitialized = 0,
            initialized,
            /*广告事件*/
            requestStart = 10,
            requestEnd,
            requestEndWithError,
            ready = 20,
            display,
            displayed,
            clicked = 30,
            closed,
            /*游戏事件*/
            returned = 50,
            returnedWithTap,
            returnedWithViewCompleted,
        }

        public delegate void CallbackDelegateE(Type type, Event eve);
        private delegate void CallbackDelegate(int type, int eve);
        
        /// <summary>
        /// The caller's handler; while it is null, native events are only logged.
        /// </summary>
        private static CallbackDelegateE dele;


        [DllImport("lanreto", EntryPoint = "DDAds_initialize")]
        private static extern void _initialize(CallbackDelegate dele);
        [DllImport("lanreto", EntryPoint = "DDAds_isReady")]
        private static extern bool isReady(int type);
        [DllImport("lanreto", EntryPoint = "DDAds_showAd")]
        private static extern void showAd(int type, int style, string parm);
        [DllImport("lanreto", EntryPoint = "DDAds_hideAd")]
        private static extern void hideAd(int type);
        
        [AOT.MonoPInvokeCallback(typeof(CallbackDelegate))]
        private static void _CallbackDelegate(int type, int eve)
        {
            DDLog.debug("DDAds._CallbackDelegate " + type + ", " + eve);

            if (dele != null)
            {
                dele((Type)type, (Event)eve);
            }
        }

        /// <summary>
        /// A static field keeps this delegate alive while native code holds a pointer to it.
        /// </summary>
        private static CallbackDelegate _dele = new CallbackDelegate(_CallbackDelegate);

        /// <summary>
        /// Calling this again replaces the handler and registers the same static callback with
        /// native code again.
        /// </summary>
        public static void initialize(CallbackDelegateE dele)
        {
            DDLog.debug("DDAds.initialize >>>>>>>>>>>>>>>>>>>>>>>");
            DDAds.dele = dele;
            _initialize(_dele);
        }

        public static bool isReady(Type type)
        {
            return isReady((int)type);
        }

        public static void showAd(Type type, Style style, string parm)
        {
            showAd((int)type, (int)style, parm);
        }

        public static void showAd(Type type, Position pos, string parm)
        {
            showAd((int)type, (int)pos, parm);
        }

		/// <summary>
		/// Shows the ad with Position.Default (0) and an empty parameter string.
		/// </summary>
		public static void showAd(Type type)
		{
            showAd(type, Position.Default, "");
		}

        public static void hideAd(Type type)
        {
            hideAd((int)type);
        }
    }
}
