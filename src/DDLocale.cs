/*
 * Fetches the message for a key from native code and turns the returned native string pointer into
 * a managed string through DDGlobal.GetCppAllocStringAndFree.
 */
using System;
using System.Runtime.InteropServices;

namespace Lanreto
{
    public class DDLocale
    {
        [DllImport("lanreto", EntryPoint = "DDLocale_getPlainMessage")]
        private static extern IntPtr _getPlainMessage(string key);

        public static string getPlainMessage(string key)
        {
            IntPtr p = _getPlainMessage(key);
            return DDGlobal.GetCppAllocStringAndFree(p);
        }
    }
}
