/*
 * Static front for LogNCrashManager. Initialize hooks Unity's log callback and reports the start,
 * the setters store system fields under fixed keys, and the Send methods forward messages by
 * level.
 */
using UnityEngine;
using System;
using Toast.LogNCrash.Implementation;

namespace Toast.LogNCrash
{
	public class LogNCrash {
		public static void Initialize() {
			// If the manager's Init fails, nothing is hooked or sent.
			if( !LogNCrashManager.Instance.Init() ) return;

			// Removing before adding keeps the handler subscribed only once, even when Initialize
			// runs more than once.
			Application.logMessageReceived -= LogNCrashManager.unity3dHandleException;
			Application.logMessageReceived += LogNCrashManager.unity3dHandleException;
			LogNCrashManager.Instance.exceptionReport( "INIT", "LogNCrash Initialize" );
			LogNCrashQueue.Instance.Dequeue();
		}

		public static void SetLogType( string logType ) {
			LogNCrashManager.Instance.AddSystemField( "logType", logType );
		}

		public static void SetLogSource( string logSource ) {
			LogNCrashManager.Instance.AddSystemField( "logSource", logSource );
		}

		/// <summary>
		/// The key is "UserID", with capitals, unlike the lowercase logType and logSource keys.
		/// </summary>
		public static void SetUserID( string userID ) {
			LogNCrashManager.Instance.AddSystemField( "UserID", userID );
		}

		public static void SendInfo( string msg ) { LogNCrashManager.Instance.Info( msg ); }
		public static void SendInfo( string msg, Exception e ) { LogNCrashManager.Instance.Info( msg, e ); }
		public static void SendWarn( string msg ) { LogNCrashManager.Instance.Warn( msg ); }
		public static void SendWarn( string msg, Exception e ) { LogNCrashManager.Instance.Warn( msg, e ); }
		public static void SendError( string msg, Exception e ) { LogNCrashManager.Instance.Error( msg, e ); }
		public static void SendFatal( string msg, Exception e ) { LogNCrashManager.Instance.Fatal( msg, e ); }
		public static void SendDebug( string msg, Exception e ) { LogNCrashManager.Instance.Debug( msg, e ); }

		/// <summary>
		/// Custom fields go through AddCustomField, apart from the system fields that the setters
		/// above write.
		/// </summary>
		public static void AddCustomField( string key, string val ) {
			LogNCrashManager.Instance.AddCustomField( key, val );
		}

		public static void RemoveCustomField( string key ) {
			LogNCrashManager.Instance.RemoveCustomField( key );
		}
	}
}
