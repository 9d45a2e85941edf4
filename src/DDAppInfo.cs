/*
 * Caches app identity values pulled from native code and exposes them through a parsed key/value
 * property table. synchronize passes a static delegate to native code, which calls back with the
 * service id, version, channel id and a newline-separated props string. The callback overwrites
 * the cached ids and rebuilds the table; until it runs, the ids read 0 and getProperty returns
 * defaults. state reads the native build state lazily, and showDebugBox draws an on-screen label
 * with the version, the ids and the user id.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using AOT;

namespace Lanreto
{
    public class DDAppInfo
    {
        private static int serviceId;
        private static int serviceVersion;
        private static int channelId;
        private delegate void SyncDelegate(int serviceId, int serviceVersion, int channelId, string props);
        private static SyncDelegate _dele = new SyncDelegate(_SyncDelegate);
        [DllImport("lanreto", EntryPoint = "DDAppInfo_synchronize")]
        private static extern void _synchronize(SyncDelegate dele);
        [DllImport("lanreto", EntryPoint = "DDAppInfo_serviceId")]
        private static extern int _getServiceId();
        [DllImport("lanreto", EntryPoint = "DDAppInfo_channelId")]
        private static extern int _getChannelId();
        [MonoPInvokeCallback(typeof(SyncDelegate))]
        private static void _SyncDelegate(int serviceId, int serviceVersion, int channelId, string props)
        {
            DDAppInfo.serviceId = serviceId;
            DDAppInfo.serviceVersion = serviceVersion;
            DDAppInfo.channelId = channelId;

            // Each sync rebuilds the table from scratch. Lines without exactly one '=' or with an
            // empty key are skipped, and a later line with the same key replaces the earlier one.
            prop.Clear();
            // Example: "a=1\nb = 2\nc=x=y\n=z" maps a to 1 and "b " to " 2". Trim applies only to
            // the whole line, so spaces around '=' stay in the key and value. "c=x=y" splits into
            // three parts and "=z" has an empty key, so both are skipped.
            string[] lines = props.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string[] kv = lines[i].Trim().Split('=');
                if (kv.Length == 2 && kv[0].Length > 0)
                {
                    prop[kv[0]] = kv[1];
                }
            }
        }
        public static void synchronize()
        {
            _synchronize(_dele);
        }
        public static int getServiceId()
        {
            return serviceId;
        }
        public static int getChannelId()
        {
            return channelId;
        }
        public static int getMainChannelId()
        {
            // The channel id packs two parts in base 1000: 12345 gives main channel 12 and sub
            // channel 345. For negative ids C# truncation makes both parts negative or zero, e.g.
            // -1234 gives -1 and -234.
            return channelId / 1000;
        }
        public static int getSubChannelId()
        {
            return channelId % 1000;
        }

        private static Dictionary<string, string> prop = new Dictionary<string, string>();
        
        public static string getProperty(string key, string defaultValue = "")
        {
            string ret = defaultValue;
            // TryGetValue sets ret to null on a miss, overwriting the earlier default, which is
            // why the default is assigned again.
            if (!prop.TryGetValue(key, out ret))
            {
                ret = defaultValue;
            }
            return ret;
        }

        public static string getSetting(string key, string defaultValue, int cacheTimes = 0)
        {
            return Ant.ServiceSetting.getSetting(key, defaultValue, cacheTimes);
        }

        public static int getSetting(string key, int defaultValue, int cacheTimes = 0)
        {
            return Ant.ServiceSetting.getSetting(key, defaultValue, cacheTimes);
        }

        public enum State
        {
            unset = 0,
            debug = 1,
            release = 2,
        }
        private static State _state = State.unset;
        public static State state {
            get {
                // unset (0) means not yet read: the first get asks native code and caches the
                // answer, but if native code itself reports 0, every get asks again.
                if(_state == State.unset)
                {
                    _state = (State)_getState();
                }
                return _state;
            }
            set {
                // The setter writes to native code and then reads back, so the cache holds
                // whatever native code reports rather than the value assigned.
                _setState((int)value);
                _state = (State)_getState();
            }
        }
        [DllImport("lanreto", EntryPoint = "DDAppInfo_getState")]
        private static extern int _getState();
        [DllImport("lanreto", EntryPoint = "DDAppInfo_setState")]
        public static extern void _setState(int state);

        private static int DebugColorCounter = 0;

        /// <summary>
        /// GUI.Label draws only when called during OnGUI, and the counter advances once per call,
        /// so the flashing speed depends on how often OnGUI runs.
        /// </summary>
        public static void showDebugBox()
        {
            if (DebugColorCounter >= 36000)
            {
                DebugColorCounter = 0;
            }
            else
            {
                DebugColorCounter = DebugColorCounter + 1;
            }

            GUIStyle guiStype = new GUIStyle();
            guiStype.fontSize = 13;
            // (counter / 60) % 6 runs 0 to 5, and dividing by 3 gives 0 (black) for counts 0 to
            // 179 and 1 (white) for 180 to 359, so the text flips colour every 180 calls.
            if (((DebugColorCounter / 60) % 6) / 3 == 0)
            {
                guiStype.normal.textColor = Color.black;
            }
            else
            {
                guiStype.normal.textColor = Color.white;
            }

            string str = "";
            str = str + DDGlobal.lanretoVersion() + "\n";
            str = str + getServiceId() + " - " + getChannelId() + "\n";
            str = str + "user: " + Ant.DDAnt.getUserId();
            GUI.Label(new Rect(2, 2, 300, 60), str, guiStype);
        }
    }
}
