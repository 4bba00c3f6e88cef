namespace Toast.LogNCrash
{
	// What the project sets for LogNCrash: its app key and version, the log collector, the settings server,
	// and which warnings and errors go out (those logged through UnityEngine.Debug, and the others).
	public class LogNCrashSettings {
		public static string AppKey = string.Empty;
		public static string Version = string.Empty;
		public static string Uri = string.Empty;
		public static string SettingUri = "http://setting-logncrash.cloud.toast.com";
		public static bool DebugWarn = true;
		public static bool Warn = true;
		public static bool DebugError = true;
		public static bool Error = true;

		public static string GetterAppKey { get { return AppKey; } }
		public static string GetterVersion { get { return Version; } }
		public static string GetterUri { get { return Uri; } }
		public static string GetterSettingUri { get { return SettingUri; } }
		public static bool GetterDebugWarn { get { return DebugWarn; } }
		public static bool GetterWarn { get { return Warn; } }
		public static bool GetterDebugError { get { return DebugError; } }
		public static bool GetterError { get { return Error; } }
	}
}
