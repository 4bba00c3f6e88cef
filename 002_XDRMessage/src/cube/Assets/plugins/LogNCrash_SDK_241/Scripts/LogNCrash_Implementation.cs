using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Toast.LogNCrash.Implementation;

namespace Toast.LogNCrash.Implementation
{
	public class LogNCrashCustomField {
		public static Hashtable tbCustomField;
		readonly string [] strSystemKeyword = new string[17] { "body", "host", "projectName", "projectVersion", "Platform", "DeviceModel",
			"NetworkType", "logLevel", "ExceptionType", "Location", "DmpData", "SessionID", "CountryCode", "Locale", "logSource", "logType", "DeviceID" };

		private static readonly LogNCrashCustomField instance = new LogNCrashCustomField();
		
		public static LogNCrashCustomField Instance {
			get {
				if( tbCustomField == null ) {
					tbCustomField = new Hashtable();
				}
				return instance;
			}
		}

		public int _getFieldCount() {
			return tbCustomField.Count;
		}

		public string _getFieldValue( string key ) {
			if( tbCustomField == null ) {
				tbCustomField = new Hashtable();
			}

			if( !tbCustomField.ContainsKey( key ) ) return string.Empty;

			return tbCustomField[key].ToString();
		}

		public void _addField( string key, string value ) {
			// check valid key
			if( key == null || key == string.Empty ) return;
			for( int i = 0; i < strSystemKeyword.Length; ++i ) {
				if( key.Equals( strSystemKeyword[i] ) ) {
					Debug.Log( "Invalid key : '" + key + "'. already used in LogNCrash." );
					return;
				}
			}

			if( !tbCustomField.ContainsKey( key ) ) {
				tbCustomField.Add( key, value );
			} else {
				tbCustomField[key] = value;
			}
		}
		
		public void _removeField( string key ) {
			// check valid key
			for( int i = 0; i < strSystemKeyword.Length; ++i ) {
				if( key == strSystemKeyword[i] ) {
					Debug.Log( "Invalid key : '" + key + "'. already used in LogNCrash." );
					return;
				}
			}

			tbCustomField.Remove( key );
		}
		
		public void _removeAll() {
			tbCustomField.Clear();
		}
	}

	public sealed class LogNCrashExceptionHandler{
		public Hashtable tbHash;
		public Hashtable tbHashCount;
		public static int MaxCount;
		public static bool Init;
		
		private static readonly LogNCrashExceptionHandler instance = new LogNCrashExceptionHandler();
		
		public static LogNCrashExceptionHandler Instance {
			get {
				if(!Init){
					MaxCount = 100;
					Init = true;
				}
				return instance;
			}
		}

		public int GetHashTableLength(){
			if(tbHash == null){
				tbHash = new Hashtable();
			}
			return tbHash.Count;
		}

		public int GetHashCountTableLength(){
			if(tbHashCount == null){
				tbHashCount = new Hashtable();
			}
			return tbHashCount.Count;
		}
		
		public bool IsDuplication(string condition, string stackTrace){
			bool b = false;

			if(tbHash == null){
				tbHash = new Hashtable();
			}
			if(tbHashCount == null){
				tbHashCount = new Hashtable();
			}

			if(MaxCount <= tbHash.Count){
				return false;
			}

			// Stack Trace Hash Check
			if(!tbHash.ContainsValue(condition+stackTrace)){
				tbHash.Add(tbHash.Count, condition+stackTrace);
				tbHashCount.Add(condition+stackTrace, 0);
			}

			// Send Duplicate Limit
			string tmpValue = condition+stackTrace;
			int count = (int)tbHashCount[tmpValue];
			if(count < 1){
				count++;
				tbHashCount[tmpValue] = count;
				b = true;
			}else{
				b = false;
			}

			return b;
		}
	}

	public class LogNCrashManager : MonoBehaviour {

		[HideInInspector]
		public List<string> logStorage = new List<string>();
		public string Performance;
		private static readonly string UNITY_GAME_OBJECT_NAME  = "LogNCrashManager";
		private static string SESSION_INIT = "SESSION";
		private static string PerformanceURL;
		[HideInInspector]
		public bool isInitializing = false; // network insight init while it sending response request
		[HideInInspector]
		public bool isInitialized = false; // network insight init
		[HideInInspector]
		public bool isInitializedLoad = false; // network insignt init and network insight setting
		public bool isSendLog = false;
		public bool isSendSession = false;
		public bool isSendCrash = false;
		public bool isSendNetworkInSight = false;
		private static bool isPlugin_Init = false;
		private static bool isCrash = false;

		public bool test;
		public string str;

		//SDK Version
		private static string SdkVersion = "beta-toast-logncrash-unity-sdk-2.3.1";
		//LogFormat Version
		private static string logVersion = "v2";

		private static LogNCrashManager instance;
		
		public static LogNCrashManager Instance
		{
			get
			{
				if (instance == null)
				{
					//find instance in Unity engine
					instance = FindObjectOfType(typeof(LogNCrashManager)) as LogNCrashManager;
					if (instance == false)
					{
						//new instance in Unity engine
						instance = new GameObject
						{
							name = UNITY_GAME_OBJECT_NAME
						}.AddComponent(typeof(LogNCrashManager)) as LogNCrashManager;
						DontDestroyOnLoad(instance);
					}
				}
				return instance;
			}
		}

		public string getNetworkInsight(String appServer){
			return appServer  + "/v2/" + LogNCrashSettings.GetterAppKey + "/logsconf";
		}

		public bool getDebugMessage(string checkString){
			bool b = false;
            if(checkString.Contains("UnityEngine.Debug")){
				b = true;
			}
			return b;
		}


		#region Function_Init
		public bool Init(){
			if (LogNCrashSettings.GetterAppKey == string.Empty || LogNCrashSettings.GetterVersion == string.Empty || LogNCrashSettings.GetterUri == string.Empty) {
				return false;
			}

			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.UnhandledException += new UnhandledExceptionEventHandler(onUnresolvedExceptionHandler);

			Instance.AddSystemField("logSource", "logncrash-logSource");
			Instance.AddSystemField("logType", "logncrash-logType");

			if (Application.internetReachability == NetworkReachability.NotReachable) {
				UnityEngine.Debug.Log ("LogNCrash Initialize Failed. (Application.internetReachability == NetworkReachability.NotReachable)");
				return false;
			}
			Instance.isInitializing = true;
			PerformanceURL = getNetworkInsight(LogNCrashSettings.GetterSettingUri); // network insignt setting api
			StartCoroutine(Instance.getPerformanceList(PerformanceURL)); // network insight
			return true;
			
		}

		private static void onUnresolvedExceptionHandler(object sender, UnhandledExceptionEventArgs args) {
			if(args == null || args.ExceptionObject == null)
				return;
			if(!(args.ExceptionObject is System.Exception))
				return;
			
			System.Exception exe = (System.Exception)args.ExceptionObject;
			
			System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(exe,true);
			
			string condition = exe.GetType().ToString();
			string sTraceString = stackTrace.ToString();
			
			if(LogNCrashExceptionHandler.Instance.IsDuplication(condition, sTraceString)){
				Instance.exceptionReport("Unresolved",condition, condition, sTraceString,false);
			}
		}
		#endregion Function_Init

		#region Function_LogType_CallBack
		public static void unity3dHandleException(string condition, string stackTrace, LogType type) {

			if(type == LogType.Error || type == LogType.Warning){
				string strLevel = string.Empty;
				if(type == LogType.Warning){
					strLevel = "WARN";
					string strErrorWarning = condition+stackTrace;
					if( Instance.getDebugMessage(strErrorWarning) ) {
						if( LogNCrashSettings.GetterDebugWarn && LogNCrashExceptionHandler.Instance.IsDuplication(condition, stackTrace) ) {
							Instance.exceptionReport(strLevel,condition, condition, stackTrace, false);
						}
					}else{
						if( LogNCrashSettings.GetterWarn && LogNCrashExceptionHandler.Instance.IsDuplication(condition, stackTrace) ){
							Instance.exceptionReport(strLevel,condition, condition, stackTrace, false);
						}
					}

				}
				if(type == LogType.Error){
					strLevel = "ERROR";
					string strErrorWarning = condition+stackTrace;
					if( Instance.getDebugMessage(strErrorWarning) ) {
						if( LogNCrashSettings.GetterDebugError && LogNCrashExceptionHandler.Instance.IsDuplication(condition, stackTrace) ) {
							Instance.exceptionReport(strLevel,condition, condition, stackTrace, false);
						}
					}else{
						if( LogNCrashSettings.GetterError && LogNCrashExceptionHandler.Instance.IsDuplication(condition, stackTrace) ){
							Instance.exceptionReport(strLevel,condition, condition, stackTrace, false);
						}
					}
				}
			}

			if(type == LogType.Exception || type == LogType.Assert){
				string strErrorWarning = condition+stackTrace;
				if( Instance.getDebugMessage(strErrorWarning) ) {
					return;
				}
				else{
					if(LogNCrashExceptionHandler.Instance.IsDuplication(condition, stackTrace)){
						if(type == LogType.Exception){
							Instance.exceptionReport("FATAL",condition, condition, stackTrace, false);
						}else if(type == LogType.Assert){
							Instance.exceptionReport("ASSERT",condition, condition, stackTrace, false);
						}
					}
				}
			}
		}
		#endregion Function_LogType_CallBack

		#region Function_LogLevel
		public void Info( string strMsg ) {
			Instance.exceptionReport("INFO",strMsg);
		}

		public void Info( string strMsg, System.Exception e ) {
			System.Diagnostics.StackTrace sTrace = new System.Diagnostics.StackTrace(e,true);

			string condition = e.GetType().Name;
			string message = e.Message.ToString();
			string sTraceString = sTrace.ToString();
			
			sTraceString = sTraceString.Split(' ').Length > 4 ? sTraceString.Split(' ')[4] : sTraceString;

			string strTmp = condition + ":" + message;

			if(LogNCrashExceptionHandler.Instance.IsDuplication("INFO",strTmp+sTraceString)){
				Instance.exceptionReport("INFO",strMsg, strTmp, sTraceString , true);
			}
		}

		public void Debug( string strMsg ) {
			Instance.exceptionReport("DEBUG",strMsg);
		}

		public void Debug( string strMsg, System.Exception e ) {
			System.Diagnostics.StackTrace sTrace = new System.Diagnostics.StackTrace(e,true);

			string condition = e.GetType().Name;
			string message = e.Message.ToString();
			string sTraceString = sTrace.ToString();
			
			sTraceString = sTraceString.Split(' ').Length > 4 ? sTraceString.Split(' ')[4] : sTraceString;

			string strTmp = condition + ":" + message;

			if(LogNCrashExceptionHandler.Instance.IsDuplication("DEBUG",strTmp+sTraceString)){
				Instance.exceptionReport("DEBUG",strMsg, strTmp, sTraceString , true);
			}

		}

		public void Warn( string strMsg ) {
			Instance.exceptionReport("WARN",strMsg);
		}

		public void Warn( string strMsg, System.Exception e ) {
			System.Diagnostics.StackTrace sTrace = new System.Diagnostics.StackTrace(e,true);
			
			string condition = e.GetType().Name;
			string message = e.Message.ToString();
			string sTraceString = sTrace.ToString();
			
			sTraceString = sTraceString.Split(' ').Length > 4 ? sTraceString.Split(' ')[4] : sTraceString;
			
			string strTmp = condition + ":" + message;
			
			if(LogNCrashExceptionHandler.Instance.IsDuplication("WARN",strTmp+sTraceString)){
				Instance.exceptionReport("WARN",strMsg, strTmp, sTraceString , true);
			}
		}

		public void Fatal( string strMsg ) {
			Instance.exceptionReport("FATAL",strMsg);
		}

		public void Fatal( string strMsg, System.Exception e ) {
			System.Diagnostics.StackTrace sTrace = new System.Diagnostics.StackTrace(e,true);
			
			string condition = e.GetType().Name;
			string message = e.Message.ToString();
			string sTraceString = sTrace.ToString();
			
			sTraceString = sTraceString.Split(' ').Length > 4 ? sTraceString.Split(' ')[4] : sTraceString;
			
			string strTmp = condition + ":" + message;
			
			if(LogNCrashExceptionHandler.Instance.IsDuplication("FATAL",strTmp+sTraceString)){
				Instance.exceptionReport("FATAL",strMsg, strTmp, sTraceString , true);
			}
		}

		public void Error( string strMsg ) {
			Instance.exceptionReport("ERROR",strMsg);
		}

		public void Error( string strMsg, System.Exception e ) {
			System.Diagnostics.StackTrace sTrace = new System.Diagnostics.StackTrace(e,true);
			
			string condition = e.GetType().Name;
			string message = e.Message.ToString();
			string sTraceString = sTrace.ToString();
			
			sTraceString = sTraceString.Split(' ').Length > 4 ? sTraceString.Split(' ')[4] : sTraceString;
			
			string strTmp = condition + ":" + message;
			
			if(LogNCrashExceptionHandler.Instance.IsDuplication("ERROR",strTmp+sTraceString)){
				Instance.exceptionReport("ERROR",strMsg, strTmp, sTraceString , true);
			}
		}
		#endregion Function_LogLevel

		#region Function_NetworkInSight
		public bool getNodeEnable(JSONNode N, string logType){
			if (N["result"][logType] != null) { // key:value
				if (N["result"][logType]["enable"] != null) { // key:value
					return bool.Parse( N["result"][logType]["enable"] );
				}else{
					UnityEngine.Debug.Log("[NetworkInSight] " + logType + " field is empty. default SendMode");
					return true;
				}
			}else{
				UnityEngine.Debug.Log("[NetworkInSight] " + logType + " field is empty. default Mode is Send");
				return true;
			}
		}

		public IEnumerator getPerformanceList(string url) {
			WWW www = new WWW(url);
			yield return www;

			if( www.isDone ) {
				if(www.error != null) {
					isSendLog = true;
					isSendSession = true;
					isSendCrash = true;
					isSendNetworkInSight = true;
					isInitializing = false;
					isInitialized = true;
					isInitializedLoad = true;
					Performance = www.error;
				}else{
					Performance = www.text;
					JSONNode N = JSON.Parse(Performance);
					if (N["result"] != null) { // key:value
						isSendLog = getNodeEnable(N,"log");
						isSendSession = getNodeEnable(N,"session");
						isSendCrash = getNodeEnable(N,"crash");
						isSendNetworkInSight = getNodeEnable(N,"networkinsights");
						isInitializing = false;
						isInitialized = true;
						// urls:array -> count > 0
						if( isSendNetworkInSight ) {
							if (N["result"]["networkinsights"] != null && N["result"]["networkinsights"]["urls"].Count != 0) { // key:value
								for (int i = 0; i < N["result"]["networkinsights"]["urls"].Count; i++) {

									// Default setting Value
									float timeout = 10.0f;

									// Startup setting Value
									string url_json = (string)N["result"]["networkinsights"]["urls"][i];
									string pURL = String.Empty;
									if( url_json.Contains("https://") ) {
										string port_check_url = url_json.Split(new char[] {'/'})[2];
										pURL = port_check_url;
									}else if( url_json.Contains("http://") ) {
										string port_check_url = url_json.Split(new char[] {'/'})[2];
										pURL = port_check_url;
									}

									if( pURL != String.Empty ) {
										StartCoroutine (getPerformance ((string)N["result"]["networkinsights"]["urls"][i], timeout));
									}
								}
							}else{
								isSendLog = true;
								isSendSession = true;
								isSendCrash = true;
								isSendNetworkInSight = true;
								isInitializing = false;
								isInitialized = true;
								isInitializedLoad = true;
								UnityEngine.Debug.Log("NetworkInsight Info Load Failed");
							}
						}
					}else{
						isSendLog = true;
						isSendSession = true;
						isSendCrash = true;
						isSendNetworkInSight = true;
						isInitializing = false;
						isInitialized = true;
						isInitializedLoad = true;
						UnityEngine.Debug.Log("Empty NetworkInSight Info. Please check your appkey or collector address"); // wrong info collect setting
					}
				}
			}
		}

		public IEnumerator getPerformance(string url, float timeout) {
			float timer = 0.0f;
			bool failed = false;
			WWW www = new WWW( url );
			// --- Performance START
			DateTime oldtime = DateTime.UtcNow;
			while( !www.isDone )
			{
				if (timer > timeout)
				{
					failed = true;
					break;
				}
				
				timer += Time.deltaTime;
				yield return null;
			}

			if(failed)
			{
				www.Dispose();
				StartCoroutine(LogNCrashReport("INFO", "performance log", null, null, true,url, "timeout", null));

				UnityEngine.Debug.Log( url + ",timeout" );
			}

			yield return www;

			if(www.isDone) {

				// --- Performance END
				DateTime newtime = DateTime.UtcNow;
				double diff = (newtime - oldtime).TotalMilliseconds;
				int ndiff = (int)diff;

				if(www.error == null) {
					string responseHeaders = www.responseHeaders["STATUS"];
					StartCoroutine( LogNCrashReport( "INFO", "performance log", null, null, true,url, ndiff.ToString(), parseResponseCode(responseHeaders)) );
				} else {
					StartCoroutine( LogNCrashReport( "INFO", "performance log", null, null, true,url, ndiff.ToString(), www.error.ToString()) );
				}


			}
			// --- done
		}

		public string parseResponseCode(string statusLine)
		{
			int resCode = 0;
			
			String[] components = statusLine.Split(' ');
			if (components.Length < 3) {
				resCode = -100;
			}
			else if (!int.TryParse(components[1], out resCode)) {
				resCode = -101;
			}
			
			return resCode.ToString();
		}
		#endregion Function_NetworkInSight

		#region Function_LogReport
		public void exceptionReport(string type, string body, string condition = null, string stackTrace = null, bool handled = false) {
			StartCoroutine( LogNCrashReport(type,body,condition,stackTrace,false, null, null, null, handled) );
		}

		public void exceptionDirectReport(string logContent) {
			StartCoroutine(LogNCrashDirectReport(logContent));
		}
		#endregion Function_LogReport

		#region Function_CustomField
		public void AddCustomField( string key, string val ) {
			LogNCrashCustomField.Instance._addField( key, val );
		}

		public void RemoveCustomField( string key ) {
			LogNCrashCustomField.Instance._removeField( key );
		}

		public void RemoveAllCustomFields() {
			LogNCrashCustomField.Instance._removeAll();
		}
		#endregion Function_CustomField

		#region Function_SystemField
		public void AddSystemField( string key, string val ) {
			LogNCrashSystemField.Instance._addField( key, val );
		}
		
		public void RemoveSystemField( string key ) {
			LogNCrashSystemField.Instance._removeField( key );
		}
		
		public void RemoveAllSystemFields() {
			LogNCrashSystemField.Instance._removeAll();
		}
		#endregion Function_SystemField
		
		public void FillDeviceInfo() {
			RemoveSystemField( "SessionID" );
			AddSystemField( "SessionID", System.Guid.NewGuid().ToString() );

			AddSystemField( "Unity", Application.unityVersion.ToString() );
			
			#if UNITY_ANDROID
			AndroidJavaObject _plugin = null;
			AndroidJavaObject _act = null;
		
			if (_plugin == null)
			{
				AndroidJavaClass _jc  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				using(_jc)
				        {
					_act = _jc.GetStatic<AndroidJavaObject>("currentActivity");
				}



				AndroidJavaClass _pc  = new AndroidJavaClass("com.nelo.logncrashplugins.NeloPlugin");
				using(_pc)
				        {
					if(_pc != null)
					{
						_plugin = _pc.CallStatic<AndroidJavaObject>("instance");
						_plugin.Call("setContext",_act);
						
						AddSystemField( "Carrier", _plugin.Call<string>("_getNetworkOperatorName") );
						AddSystemField( "CountryCode", _plugin.Call<string>("_getNetworkCountry") );
					}
				}
			}
			#endif
		}

		public string GetFieldValue(string key) {
			return LogNCrashSystemField.Instance._getFieldValue(key);
		}

		public IEnumerator LogNCrashDirectReport(string logContent)
		{
			Dictionary<string, string> header = new Dictionary<string, string>();
			header.Add("Content-Type", "application/json");
			
			string protocol = string.Empty;
			
			if(!LogNCrashSettings.GetterUri.Contains("http://") && !LogNCrashSettings.GetterUri.Contains("https://"))
			{
				protocol = "http://";
			}
			string url = protocol + LogNCrashSettings.GetterUri + "/" + logVersion + "/log";
			
			WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(logContent), header);
			yield return www;
		}



		public IEnumerator LogNCrashReport (string type, string body, string condition, string stackTrace, bool performance = false, string performance_url = null, string performance_result = null, string performance_status = null, bool handled = false) {
			bool bCrash = false;
			bool bInit = false;
			
			// Add Session
			if( type == "INIT" ) {
				type = "INFO";
				bInit = true;
			}

			if(!isPlugin_Init) {
				FillDeviceInfo();
				isPlugin_Init = true;
			}
			
			string networkType = "Unknown";
			string deviceModel = SystemInfo.deviceModel;
			
			if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
				networkType = "Cellular";
			} else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
				networkType = "Wi-Fi";
			}
			
			DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			TimeSpan timeSpan = DateTime.UtcNow - epochStart;
			
			string cur_str = timeSpan.TotalMilliseconds.ToString();
			double cur_time = Double.Parse(cur_str);
			
			if (stackTrace != null) {
				string dmp = condition + "\n" + stackTrace;
				byte[] bytesToEncode = System.Text.Encoding.UTF8.GetBytes(dmp);
				string encodedText = Convert.ToBase64String(bytesToEncode);
				AddSystemField( "DmpData",  encodedText);
			}

			// Global Fields
			JSONNode data = JSON.Parse("{}");
			data.Add("logVersion", logVersion);
			data.Add("body", body);
			data.Add("projectName", LogNCrashSettings.GetterAppKey);
			data.Add("projectVersion", LogNCrashSettings.GetterVersion);
			data.Add("Platform", SystemInfo.operatingSystem.ToString());
			data.Add("DeviceModel", deviceModel);
			data.Add("NetworkType", networkType);
			data.Add("sendTime", Math.Truncate(cur_time).ToString());
			data.Add("SymMethod", "none");
			data.Add("CrashStyle", "unity-cs");
			data.Add("SdkVersion", SdkVersion);
			data.Add("logLevel", type);
			
			// Custom Fields
			if( LogNCrashCustomField.tbCustomField != null ) {
				foreach(string key in LogNCrashCustomField.tbCustomField.Keys) {
					data.Add(key, LogNCrashCustomField.tbCustomField[key].ToString());
				}
			}
			
			// System Fields
			if( LogNCrashSystemField.tbCustomField != null ) {
				foreach(string key in LogNCrashSystemField.tbCustomField.Keys) {
					data.Add(key, LogNCrashSystemField.tbCustomField[key].ToString());
				}
			}
			
			string logContent = data.ToString();
			
			if(bInit) {
				JSONNode N = JSON.Parse (logContent);
				N["logType"] = SESSION_INIT;
				logContent = N.ToString();
			}

			if( handled ) {
				JSONNode N = JSON.Parse (logContent);
				N["logType"] = "HANDLED";
				logContent = N.ToString();
			}
			
			if(performance) {
				data.Add("logType", "NETWORKINSIGHTS");
				data.Add("Url", performance_url);
				data.Add("Latency", performance_result);
				data.Add("NIVersion", "1.1.0");
				data.Add("Status", performance_status);
				logContent = data.ToString();
			}
			
			if(stackTrace != null) {
				bCrash = true;
				RemoveSystemField("DmpData");
			}
			
			Dictionary<string, string> header = new Dictionary<string, string>();
			header.Add("Content-Type", "application/json");
			
			string protocol = string.Empty;
			
			if(!LogNCrashSettings.GetterUri.Contains("http://") && !LogNCrashSettings.GetterUri.Contains("https://"))
			{
				protocol = "http://";
			}

			string url = protocol + LogNCrashSettings.GetterUri + "/" + logVersion + "/log";
			
			bool m_bSend = false;
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				UnityEngine.Debug.Log(Application.persistentDataPath);
				LogNCrashQueue.Instance.Enqueue(logContent);
				if(bCrash) {
					if(type == "FATAL") {
						LogNCrashCallBack.ExceptionCallBack(type, condition, stackTrace, data, null, string.Empty, string.Empty);
					} else if(type == "ASSERT") {
						LogNCrashCallBack.AssertCallBack(type, condition, stackTrace, data, null, string.Empty, string.Empty);
					}
				}
			} else {


				if( isInitializing && !isInitialized ) {
					logStorage.Add(logContent);
					UnityEngine.Debug.Log(logContent);
				}
				else if( isInitialized && !isInitializedLoad ) {
					for(int i = 0; i < logStorage.Count; i++){
						WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(logStorage[i]), header);
						yield return www;
					}
					isInitializedLoad = true;
				}


				if(isInitialized) {
					if( !bCrash && !bInit && isSendLog ) {
						m_bSend = true;
					}
					if( bCrash && isSendCrash ) {
						m_bSend = true;
					}
					if( bInit && isSendSession ) {
						m_bSend = true;
					}
				}

				if( bInit ) {
					bInit = false;
				}
				if( m_bSend ) {
					WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(logContent), header);
					yield return www;
					if(bCrash) {
						Dictionary<string, string> head = www.responseHeaders;
						string error = null;
						string result = null;
						
						try {
							error = www.error;
							result = www.text;
						}catch {
						}
						
						if(type == "FATAL") {
							LogNCrashCallBack.ExceptionCallBack(type, condition, stackTrace, data, head, result, error);
						} else if(type == "ASSERT") {
							LogNCrashCallBack.AssertCallBack(type, condition, stackTrace, data, head, result, error);
						}
						RemoveSystemField("SessionID");
						AddSystemField("SessionID", System.Guid.NewGuid().ToString());
						bCrash = false;
					}
				}
			}
			
		}
	}


	public class LogNCrashQueue : MonoBehaviour {

		[HideInInspector]
		public string fileName = "temporary_log";
		[HideInInspector]
		public string seekKey = "LogNCrashFileSeek";

		private static LogNCrashQueue instance;
		private static readonly string UNITY_GAME_OBJECT_NAME  = "LogNCrashQueue";
		
		private int retryIndex = 0;
		
		public int MaxQueueSize = 0;
		public int CurrentQueueSize = 0;

		public static bool InitQueueInfo;
		
		public static LogNCrashQueue Instance
		{
			get
			{
				if (instance == null)
				{
					//find instance in Unity engine
					instance = FindObjectOfType(typeof(LogNCrashQueue)) as LogNCrashQueue;
					if (instance == false)
					{
						//new instance in Unity engine
						instance = new GameObject
						{
							name = UNITY_GAME_OBJECT_NAME
						}.AddComponent(typeof(LogNCrashQueue)) as LogNCrashQueue;
						DontDestroyOnLoad(instance);

						if(!InitQueueInfo){
							DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
							FileInfo[] paths = dir.GetFiles("*.tmp");
							instance.MaxQueueSize = 100;
							instance.CurrentQueueSize = paths.Length;
						}
					}
				}
				return instance;
			}
		}
		
		public JSONNode NavigatingJsonFile(List<string> exceptionQueue, string str){
			try {
				JSONNode N = JSON.Parse (str);
				return N;
			} catch {
				retryIndex ++;
				if(retryIndex >= exceptionQueue.Count) {
					PlayerPrefs.SetInt(seekKey, 0);
					return null;
				}
				return NavigatingJsonFile(exceptionQueue, str+"\n"+exceptionQueue[retryIndex]);
			}
		}
		
		// Added Queue
		public void Enqueue(string logContent)
		{
			CurrentQueueSize ++;
			if( CurrentQueueSize > MaxQueueSize ) {
				CurrentQueueSize = MaxQueueSize;
				return;
			}
			
			DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			TimeSpan timeSpan = DateTime.UtcNow - epochStart;
			
			string cur_str = timeSpan.TotalMilliseconds.ToString();
			double cur_time = Double.Parse(cur_str);
			string m_curruntDate = cur_time.ToString().Split('.')[0];
			
			string m_fileName = fileName + "_" + m_curruntDate + ".tmp";
			FileStream fs = new FileStream(Path.Combine(Application.persistentDataPath, m_fileName), FileMode.Append, FileAccess.Write);
			StreamWriter sw = new StreamWriter(fs);
			
			sw.WriteLine(logContent);
			sw.Flush();
			sw.Close();
			
			fs.Close();
		}
		
		public void SendJsonToServer(JSONNode N) {
			
			DateTime epochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			TimeSpan timeSpan = DateTime.UtcNow - epochStart;
			
			string cur_str = timeSpan.TotalMilliseconds.ToString();
			double cur_time = Double.Parse(cur_str);
			
			N["sendTime"] = Math.Truncate(cur_time).ToString();
			
			LogNCrashManager.Instance.exceptionDirectReport(N.ToString());
		}
		
		//Search for remaning files
		public void Dequeue() {

			DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
			FileInfo[] paths = dir.GetFiles("*.tmp");
			
			foreach(FileInfo fi in paths) {
				Debug.Log(fi);
				if(File.Exists(fi.ToString())) {
					FileStream fs = new FileStream(fi.ToString(), FileMode.Open, FileAccess.Read);
					StreamReader sr = new StreamReader(fs);
					string exceptionLog = string.Empty;
					
					while (!sr.EndOfStream) {
						string str = sr.ReadLine();
						if(str == null)
							break;
						
						exceptionLog += str;
					}
					
					sr.Close();
					fs.Close();
					
					try {
						JSONNode N = JSON.Parse(exceptionLog);
						SendJsonToServer(N);
						Debug.Log("Parse : " + exceptionLog);
						File.Delete(fi.ToString());
						CurrentQueueSize --;
						
					} catch {
						Debug.Log("Can't Parse : " + exceptionLog);
						File.Delete(fi.ToString());
						CurrentQueueSize --;
					}
				}
			}
		}
	}
}
