// Stand-in for UnityEngine.Debug and the log types: each message goes to the console and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static partial class Debug
	{
		/// <summary>
		/// Environment.StackTrace keeps this class's own frames, which Unity's reported trace
		/// leaves out.
		/// </summary>
		public static void Log(object message) { Write(message, LogType.Log, Environment.StackTrace); }
		public static void LogWarning(object message) { Write(message, LogType.Warning, Environment.StackTrace); }
		public static void LogError(object message) { Write(message, LogType.Error, Environment.StackTrace); }

		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? "");
		}

		static void Write(object message, LogType type, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.Raise(text, stackTrace, type);
		}
	}
}
