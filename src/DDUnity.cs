/*
 * Holds the process-wide platform and editor flag as static settable properties, which stay Unknow
 * and false until set, and builds a summary string from them. DDAssetBundleManager reads both
 * once, when its static constructor runs.
 */
namespace Lanreto
{
    public class DDUnity
    {
        public enum Platform
        {
			Unknow = 0,
            Windows,
			OsX,
            Android,
            Ios,
        }

		private static bool _isEditor = false;
		public static bool isEditor 
		{
			get { return _isEditor; }
			set { _isEditor = value; }
		}

        private static Platform _platform = Platform.Unknow;
        public static Platform platform 
		{
            get { return _platform; }
            set { _platform = value; }
        }

        public static string summary
        {
            get
            {
                // For example, Android in the editor gives "[DDUnity] platform = Android Editor".
                return "[DDUnity] platform = " + platform + (isEditor ? " Editor" : "");
            }
        }
    }
}
