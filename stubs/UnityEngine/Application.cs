// Stand-in for UnityEngine.Application: the log message event and the data folders (under the system's temporary folder).
using System.IO;

namespace UnityEngine
{
	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			var handler = logMessageReceived;
			if(handler != null) {
				handler(condition, stackTrace, type);
			}
		}

		static string Folder(string name)
		{
			var path = Path.Combine(Path.GetTempPath(), "unity-standin", name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
	}
}
