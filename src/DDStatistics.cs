/*
 * Sends statistics calls to the native library. Each overload without a parameter string forwards
 * to the full native entry point with a fixed default: "guest" for the registration method and an
 * empty string for parms.
 */
using System.Runtime.InteropServices;

namespace Lanreto
{
	public class DDStatistics
	{
		[DllImport("lanreto", EntryPoint = "DDStatistics_logRegistration")]
		public static extern void logRegistration(string method);
		/// <summary>
		/// Records the registration method as "guest".
		/// </summary>
		public static void logRegistration()
		{
			logRegistration("guest");
		}

		[DllImport("lanreto", EntryPoint = "DDStatistics_logUserLevel")]
		public static extern void logUserLevel(int level);

		/// <summary>
		/// Level and state are passed to native code as raw integers, and the shorter overload
		/// below sends an empty parms string.
		/// </summary>
		[DllImport("lanreto", EntryPoint = "DDStatistics_logLevel")]
		public static extern void logLevel(int level, int state, string parms);

		public static void logLevel(int level, int state)
		{
			logLevel(level, state, "");
		}

		[DllImport("lanreto", EntryPoint = "DDStatistics_logProperty")]
		public static extern void logProperty(int action, int propId, string propName, int price, int number, string parms);

		public static void logProperty(int action, int propId, string propName, int price, int number)
		{
			logProperty(action, propId, propName, price, number, "");
		}

		[DllImport("lanreto", EntryPoint = "DDStatistics_logEvent")]
		public static extern void logEvent(string eventId, string parms);

		public static void logEvent(string eventId)
		{
			logEvent(eventId, "");
		}
	}
}
