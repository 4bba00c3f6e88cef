using System.Collections;

namespace Toast.LogNCrash.Implementation
{
	// The fields the SDK itself puts in every log (session, log type and source, user, device); no reserved keys.
	public class LogNCrashSystemField {
		public static Hashtable tbCustomField = new Hashtable();

		private static readonly LogNCrashSystemField instance = new LogNCrashSystemField();

		public static LogNCrashSystemField Instance { get { return instance; } }

		public string _getFieldValue( string key ) {
			return tbCustomField.ContainsKey( key ) ? tbCustomField[key].ToString() : string.Empty;
		}

		public void _addField( string key, string value ) {
			if( key == null || key == string.Empty ) return;
			tbCustomField[key] = value;
		}

		public void _removeField( string key ) {
			tbCustomField.Remove( key );
		}

		public void _removeAll() {
			tbCustomField.Clear();
		}
	}
}
