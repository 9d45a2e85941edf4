/*
 * Wraps native fb calls. fbInitialize stores the caller's handler and registers one static
 * callback, which logs each (type, result, msg) triple and forwards it. fbIsEnabled and fbShare
 * call straight into native code.
 */
using System.Runtime.InteropServices;
using UnityEngine;

namespace Lanreto
{
    public class DDSns
    {
        public delegate void FBCallbackDelegate(int type, int result, string msg);
        /// <summary>
        /// Null until fbInitialize runs; until then callback results are only logged.
        /// </summary>
        private static FBCallbackDelegate dele;

        [DllImport("lanreto", EntryPoint = "DDSns_fbInitialize")]
        private static extern void _fbInitialize(FBCallbackDelegate dele);

        [DllImport("lanreto", EntryPoint = "DDSns_fbIsEnabled")]
        public static extern bool fbIsEnabled();

        [DllImport("lanreto", EntryPoint = "DDSns_fbShare")]
        public static extern void fbShare(string title, string desc);

        [AOT.MonoPInvokeCallback(typeof(FBCallbackDelegate))]
        private static void _FBCallbackDelegate(int type, int result, string msg)
        {
            DDLog.debug("DDSns._FBCallbackDelegate " + type + ", " + result + ", " + msg);

            if (dele != null)
            {
                dele(type, result, msg);
            }
        }

        /// <summary>
        /// A static field keeps this delegate alive while native code holds it. The public delegate
        /// type doubles as the native callback signature.
        /// </summary>
        private static FBCallbackDelegate _dele = new FBCallbackDelegate(_FBCallbackDelegate);
        /// <summary>
        /// Calling this again replaces the handler and registers the callback with native code
        /// again.
        /// </summary>
        public static void fbInitialize(FBCallbackDelegate dele)
        {
            DDLog.debug("DDSns.fbInitialize >>>>>>>>>>>>>>>>>>>>>>>");

            DDSns.dele = dele;
            _fbInitialize(_dele);
        }
    }
}
