/*
 * Reads a setting by key from native code, either as a string or as an int, and passes the default
 * and cacheTimes straight through.
 */
using System;
using System.Runtime.InteropServices;

namespace Lanreto.Ant
{
    public class ServiceSetting
    {
        [DllImport("lanreto", EntryPoint = "DDAntServiceSetting_getSetting")]
        private static extern IntPtr _getSetting(string key, string defaultValue, int cacheTimes);

        public static string getSetting(string key, string defaultValue, int cacheTimes = 0)
        {
            IntPtr p = _getSetting(key, defaultValue, cacheTimes);
            // The native call returns a pointer to a native string, which
            // DDGlobal.GetCppAllocStringAndFree turns into the managed result.
            return DDGlobal.GetCppAllocStringAndFree(p);
        }

        /// <summary>
        /// The default is sent as its decimal string. Any failure to convert the returned text
        /// falls back to defaultValue; for example, a stored "abc" yields the default.
        /// </summary>
        public static int getSetting(string key, int defaultValue, int cacheTimes = 0){
            int ret;
            try
            {
                ret = Convert.ToInt32(getSetting(key, Convert.ToString(defaultValue), cacheTimes));
            }catch
            {
                ret = defaultValue;
            }
            return ret;
        }
    }
}
