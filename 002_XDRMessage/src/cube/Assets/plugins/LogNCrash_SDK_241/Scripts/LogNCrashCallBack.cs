/*
 * Static event hub. ExceptionCallBack raises ExceptionDelegate with all seven arguments when
 * anything has subscribed, and AssertCallBack sends asserts down the same path, so one handler
 * sees both.
 */
using System.Collections.Generic;
using Toast.LogNCrash.Implementation;

namespace Toast.LogNCrash
{
	public class LogNCrashCallBack {
		public delegate void _ExceptionDelegate( string type, string condition, string stackTrace, JSONNode data,
			Dictionary<string, string> head, string result, string error );

		public static event _ExceptionDelegate ExceptionDelegate;

		public static void ExceptionCallBack( string type, string condition, string stackTrace, JSONNode data,
			Dictionary<string, string> head, string result, string error ) {
			// With no subscriber, the call does nothing instead of invoking a null delegate.
			if( ExceptionDelegate != null ) {
				ExceptionDelegate( type, condition, stackTrace, data, head, result, error );
			}
		}

		public static void AssertCallBack( string type, string condition, string stackTrace, JSONNode data,
			Dictionary<string, string> head, string result, string error ) {
			ExceptionCallBack( type, condition, stackTrace, data, head, result, error );
		}
	}
}
