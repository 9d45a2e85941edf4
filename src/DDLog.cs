/*
 * Level-filtered logger that writes through Unity's Debug.Log, adding a timestamp and a
 * fixed-width level tag. initialize registers a callback so native log lines also reach Debug.Log,
 * then takes the threshold from native code. Until initialize runs, the threshold is Debug.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Lanreto
{
	public class DDLog
	{
		public enum Level
		{
			Verbose = 0,
			Debug,
			Info,
			Warn,
			Error,
			Fatal,
		}

        /// <summary>
        /// Indexed by (int)Level, so its six entries must stay in the same order as the enum.
        /// </summary>
        private static String[] levelPrefix = new String[]
        {
            "[ VERB]",
            "[DEBUG]",
            "[ INFO]",
            "[ WARN]",
            "[ERROR]",
            "[FATAL]",
        };

		private static Level _level = Level.Debug;

		private delegate void DDLogFunc(string message);

		[DllImport("lanreto", EntryPoint = "DDLog_RegisterFunc")]
		private static extern void RegisterDDLogFunc(DDLogFunc log);
		[DllImport("lanreto", EntryPoint = "DDLog_level")]
		private static extern int GetDDLogLevel();

		/// <summary>
		/// Native messages go straight to Debug.Log, without the level filter or the timestamp
		/// prefix.
		/// </summary>
		[AOT.MonoPInvokeCallback(typeof(DDLogFunc))]
		private static void ddLog(string message)
		{
			Debug.Log(message);
		}

		/// <summary>
		/// Kept in a static field so native code can call it after registration.
		/// </summary>
		private static DDLogFunc _ddLog = new DDLogFunc(ddLog);

		private static void RegisterDDLogFunc()
		{
			RegisterDDLogFunc(_ddLog);
		}

		public static void initialize()
		{
			RegisterDDLogFunc();

			// The native integer is cast directly, and the enum defines values 0 through 5.
			_level = (Level)GetDDLogLevel ();
		}

		public static Level level
		{
			get { return _level; }
			set { _level = value; }
		}

		/// <summary>
		/// A level passes when it is at or above the threshold; with threshold Info, Warn passes
		/// and Debug does not.
		/// </summary>
		public static bool isEnabled(Level level)
		{
			return level >= _level;
		}

		public static bool isDebugEnabled()
		{
			return isEnabled(Level.Debug);
		}

		public static bool isInfoEnabled()
		{
			return isEnabled(Level.Info);
		}
		public static bool isWarnEnabled()
		{
			return isEnabled(Level.Warn);
		}
		public static bool isErrorEnabled()
		{
			return isEnabled(Level.Error);
		}

        public static void log(Level level, System.Object message)
		{
			if (level < _level)
			{
				return;
			}
            // The timestamp uses the 's' sortable pattern in local time, followed by the tag and
            // the message text.
            Debug.Log(System.DateTime.Now.GetDateTimeFormats('s')[0] + " " + levelPrefix[(int)level] + " " + message);
		}

		public static void debug(System.Object message)
		{
            log(Level.Debug, message);
		}

		public static void info(System.Object message)
		{
            log(Level.Info, message);
		}

		public static void warn(System.Object message)
		{
            log(Level.Warn, message);
		}

		public static void error(System.Object message)
		{
			log(Level.Error, message);
		}
	}
}
