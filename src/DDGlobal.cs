/*
 * Holds process-wide native bindings: the platform code, the release helper for strings that
 * native code allocates, the library version, and a few test exports. Creating the StringHelper
 * instance in DDGlobal's static initializer runs StringHelper's static constructor, which
 * registers a managed string callback with native code. OutString wraps a per-instance delegate
 * that native code can call to deliver a string into str.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using AOT;

namespace Lanreto
{
    public class OutString
    {
        public delegate void Delegate(string str);
        public Delegate _delegate;
        public string str;

        /// <summary>
        /// The delegate is bound to this instance, so a native call to it writes into this object's
        /// str; keep the instance referenced while native code holds the delegate.
        /// </summary>
        public OutString()
        {
            _delegate = new Delegate(setString);
        }

        [MonoPInvokeCallback(typeof(Delegate))]
        private void setString(string str)
        {
            this.str = str;
        }
    }

    public class StringHelper
    {
        public delegate string StringDelegate(string message);
        private static StringDelegate stringDelegate = new StringDelegate(CreateString);
        private static string createdString = "kkkkk";

        [DllImport("lanreto", EntryPoint = "RegisterStringCallback")]
        public static extern void RegisterStringCallback(StringDelegate stringDelegate);

        [MonoPInvokeCallback(typeof(StringDelegate))]
        static string CreateString(string cString)
        {
            Debug.Log("StringHelper.CreateString " + cString);
            return createdString;
        }

        /// <summary>
        /// Runs once, before StringHelper is first used, and registers stringDelegate, which sits
        /// in a static field so it stays reachable for later native calls.
        /// </summary>
        static StringHelper()
        {
            Debug.Log("StringHelper.RegisterStringCallback");
            RegisterStringCallback(stringDelegate);
        }
    }

    public class DDGlobal
    {
        protected static StringHelper swigStringHelper = new StringHelper();

        /// <summary>
        /// Without a static constructor the field above may be set only when a static field is
        /// first read, after Test has already called wrapString.
        /// </summary>
        static DDGlobal()
        {
        }
        
        public static DDPlatform platform = DDPlatform.Unkonw;

        [DllImport("lanreto")]
        private static extern void wrapString(string src, ref string ret);


        private struct Parameter
        {
            public int a;
            public int b;
        }
        private delegate void CallBack(IntPtr param);
        
        [DllImport("lanreto")]
        private static extern void TestFunc(CallBack cb);

        [MonoPInvokeCallback(typeof(CallBack))]
        private static void CallBackFunc(IntPtr param)
        {
            // Copies the native struct into a managed Parameter, so the native layout must be two
            // ints in the order a, then b.
            Parameter p = (Parameter)Marshal.PtrToStructure(param, typeof(Parameter));
            Debug.Log("a:" + p.a + " b:" + p.b);
        }

        public static void Test()
        {
            Debug.Log("===================== Test Begin =====================");
            CallBack cb = new CallBack(CallBackFunc);

            TestFunc(cb);

            string src = "aaa";
            string dst = "000";
            wrapString(src, ref dst);
            Debug.Log("wrapString: " + src + " -> " + dst);

            Debug.Log("===================== Test End =====================");
        }

        [DllImport("lanreto")]
        public static extern int AddTwoIntegers(int i1, int i2);

        [DllImport("lanreto")]
        public static extern float AddTwoFloats(float f1, float f2);



        [DllImport("lanreto", EntryPoint = "DDPlatform")]
        private static extern int _DDPlatform();

        public static void initialize()
        {
            // DDApp.initialize calls this first, so exit and other platform checks see the native
            // value instead of Unkonw.
            platform = (DDPlatform)_DDPlatform();
        }

        [DllImport("lanreto")]
        private static extern void Free(IntPtr p);
        public static string GetCppAllocStringAndFree(IntPtr p)
        {
            // The bytes are copied into a managed string before Free, so ret stays valid after the
            // native memory is released; a zero pointer gives a null string.
            string ret = Marshal.PtrToStringAnsi(p);
            Free(p);
            return ret;
        }



        [DllImport("lanreto", EntryPoint = "lanretoVersion")]
        private static extern IntPtr _lanretoVersion();
        public static string lanretoVersion()
        {
            IntPtr p = _lanretoVersion();
            // Unlike GetCppAllocStringAndFree, this only reads the pointer and does not pass it to
            // Free.
            return Marshal.PtrToStringAnsi(p);
        }
    }
}
