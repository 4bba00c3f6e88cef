/*
 * Drives the LogNCrash client against a local LogNCrashServer, which serves the settings file and
 * collects each sent log as a JsonObject in _server.Logs. The constructor clears singleton and
 * file state left by earlier tests, then starts the SDK. It also sends one log, so the session log
 * and that log are in before each test begins. Logs go out on later frames, so tests advance
 * PlayerLoop through Received and sort by body where arrival order is not fixed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using Toast.LogNCrash;
using Toast.LogNCrash.Implementation;
using UnityEngine;
using Xunit;

public class LogNCrashTests : IDisposable
{
	LogNCrashServer _server;

	public LogNCrashTests()
	{
		// Queued files left by an offline run would be sent at Initialize and add logs to the
		// counts.
		foreach(var file in Directory.GetFiles(Application.persistentDataPath, "temporary_log_*.tmp")) {
			File.Delete(file);
		}
		// The handler's tbHash and tbHashCount and the custom fields live in singletons, so they
		// are reset here rather than carried into the next test.
		LogNCrashExceptionHandler.Instance.tbHash = null;
		LogNCrashExceptionHandler.Instance.tbHashCount = null;
		LogNCrashCustomField.Instance._removeAll();
		Start(Path.Combine(AppContext.BaseDirectory, "logsconf.json"));
		// the first log after the settings answer sends the ones held during it: every test starts past that
		LogNCrash.SendInfo("started");
		Received(2);
	}

	void Start(string settingsFile)
	{
		_server = new LogNCrashServer(settingsFile);
		LogNCrashSettings.AppKey = "sample-appkey";
		LogNCrashSettings.Version = "1.0.0";
		LogNCrashSettings.Uri = _server.Url;
		// Logs and settings both go to the one local server.
		LogNCrashSettings.SettingUri = _server.Url;
		LogNCrash.Initialize();
		Assert.True(PlayerLoop.FramesUntil(() => LogNCrashManager.Instance.isInitialized));
	}

	public void Dispose()
	{
		// The event is static and would keep the handler after this test. Reachability is reset so
		// that a failed offline test does not leave the next test offline.
		Application.logMessageReceived -= LogNCrashManager.unity3dHandleException;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		_server.Dispose();
		PlayerLoop.Clear();
	}

	// Runs frames until the collector holds this many logs, and a few more so that any extra one would arrive too.
	List<JsonObject> Received(int count)
	{
		// Waits for at least count logs, then 10 more frames, and returns the server's live list,
		// which callers index by arrival position.
		Assert.True(PlayerLoop.FramesUntil(() => _server.Logs.Count >= count));
		PlayerLoop.FramesUntil(() => false, 10);
		return _server.Logs;
	}

	/// <summary>
	/// A missing key gives null, so tests can assert that a field is absent.
	/// </summary>
	static string Field(JsonObject log, string key) { return log.ContainsKey(key) ? (string)log[key] : null; }

	void Click(params string[] labels)
	{
		foreach(var label in labels) {
			GUI.Click(label);
			// Each click gets its own frame, so the button's handler runs before the next label is
			// clicked.
			PlayerLoop.Frame();
		}
	}

	[Fact]
	public void InitializeReadsTheSettingsServerAndSendsTheSessionLogFirst()
	{
		var manager = LogNCrashManager.Instance;
		Assert.True(manager.isSendLog && manager.isSendSession && manager.isSendCrash);
		Assert.False(manager.isSendNetworkInSight);

		var logs = _server.Logs;
		Assert.Equal(new[] { "SESSION", "logncrash-logType" }, logs.Select(l => Field(l, "logType")));
		Assert.Equal("started", Field(logs[1], "body"));
	}

	[Fact]
	public void EachSendLevelArrivesWithItsFields()
	{
		LogNCrash.SetLogType("custom-type");
		LogNCrash.SetLogSource("custom-Source");
		LogNCrash.SetUserID("tester");

		LogNCrash.SendInfo("i");
		LogNCrash.SendWarn("w");

		// Skip(2) drops the session log and "started", and ordering by body puts "i" before "w".
		var logs = Received(4).Skip(2).OrderBy(l => Field(l, "body")).ToList();
		Assert.Equal(new[] { "INFO", "WARN" }, logs.Select(l => Field(l, "logLevel")));
		foreach(var log in logs) {
			Assert.Equal("sample-appkey", Field(log, "projectName"));
			Assert.Equal("1.0.0", Field(log, "projectVersion"));
			Assert.Equal("custom-type", Field(log, "logType"));
			Assert.Equal("custom-Source", Field(log, "logSource"));
			Assert.Equal("tester", Field(log, "UserID"));
		}
	}

	[Fact]
	public void AHandledExceptionIsSentAsHandledWithItsDumpAndOnlyOnce()
	{
		for(var i = 0; i < 2; ++i) {
			try {
				int.Parse("abc");
			} catch(Exception e) {
				LogNCrash.SendError("handled", e);
			}
		}

		// The same exception sent twice yields one log, three in all with the constructor's two.
		// It is sent as HANDLED at ERROR level, with a Base64 UTF-8 dump that starts with the type
		// name and message.
		var logs = Received(3);
		Assert.Equal(3, logs.Count);
		Assert.Equal("HANDLED", Field(logs[2], "logType"));
		Assert.Equal("ERROR", Field(logs[2], "logLevel"));
		var dump = Encoding.UTF8.GetString(Convert.FromBase64String(Field(logs[2], "DmpData")));
		Assert.StartsWith("FormatException:The input string 'abc'", dump);

		// never thrown, so no stack trace, and of a nested namespace
		LogNCrash.SendWarn("not thrown", new IOException("disk full"));
		dump = Encoding.UTF8.GetString(Convert.FromBase64String(Field(Received(4)[3], "DmpData")));
		Assert.StartsWith("IOException:disk full", dump);
	}

	[Fact]
	public void UnhandledExceptionsAndDebugErrorsOfTheSampleAreReportedOnceEach()
	{
		new GameObject("Sample").AddComponent<SampleScript>();

		// Two clicks each on the null pointer and Error buttons give one log each. The two Warn
		// clicks differ in body, so both arrive. That makes six logs from eight clicks, eight with
		// the constructor's two.
		Click("NULLPointException", "NULLPointException", "DivideByZeroException", "Error", "Error", "Warn", "Warn", "Handled warn");

		var logs = Received(8).Skip(2).OrderBy(l => Field(l, "body")).ToList();
		// In body order the logs are the divide by zero, "Error", the handled warning with an
		// IndexOutOfRange dump, the null reference, then the two warnings.
		Assert.Equal(new[] { "FATAL", "ERROR", "WARN", "FATAL", "WARN", "WARN" }, logs.Select(l => Field(l, "logLevel")));
		Assert.StartsWith("DivideByZeroException:", Field(logs[0], "body"));
		Assert.Equal("Error", Field(logs[1], "body"));
		Assert.Equal("HANDLED", Field(logs[2], "logType"));
		Assert.StartsWith("IndexOutOfRangeException:", Encoding.UTF8.GetString(Convert.FromBase64String(Field(logs[2], "DmpData"))));
		Assert.StartsWith("NullReferenceException:", Field(logs[3], "body"));
		Assert.Equal(new[] { "Warn : 0", "Warn : 1" }, logs.Skip(4).Select(l => Field(l, "body")));
	}

	[Fact]
	public void AnExceptionUnhandledOnAnyThreadIsReportedWhateverItsType()
	{
		var handler = typeof(LogNCrashManager).GetMethod("onUnresolvedExceptionHandler", BindingFlags.NonPublic | BindingFlags.Static);
		// The private static handler is called with a null sender and a terminating
		// InvalidOperationException; the log carries the level Unresolved and the full type name
		// as its body.
		handler.Invoke(null, new object[] { null, new UnhandledExceptionEventArgs(new InvalidOperationException("lost"), true) });

		var logs = Received(3);
		Assert.Equal("Unresolved", Field(logs[2], "logLevel"));
		Assert.Equal("System.InvalidOperationException", Field(logs[2], "body"));
	}

	[Fact]
	public void CustomFieldsAreAddedAndRemovedButNotOverTheSdksOwn()
	{
		new GameObject("Sample").AddComponent<SampleScript>();
		// "body" is set by the SDK itself, so this custom value must not replace the sample's
		// "Hello World".
		LogNCrash.AddCustomField("body", "taken");

		Click("AddCustomField", "SendMessage");
		// Waiting for the first send keeps the removal from landing before that log is built.
		Received(3);
		Click("RemoveCustomField", "SendMessage");

		var logs = Received(4);
		Assert.Equal("LogNCrash", Field(logs[2], "AddCustomField"));
		Assert.Equal("Hello World", Field(logs[2], "body"));
		Assert.Null(Field(logs[3], "AddCustomField"));
	}

	[Fact]
	public void OfflineLogsAreQueuedInFilesAndSentAtTheNextInitialize()
	{
		Application.internetReachability = NetworkReachability.NotReachable;
		// Without reachability the warning is written to a temp file instead of being sent. A
		// second Initialize with the network back sends it and deletes the file.
		LogNCrash.SendWarn("while offline");

		var files = Directory.GetFiles(Application.persistentDataPath, "temporary_log_*.tmp");
		Assert.Single(files);
		Assert.Contains("\"body\":\"while offline\"", File.ReadAllText(files[0]));

		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		LogNCrash.Initialize();
		Assert.True(PlayerLoop.FramesUntil(() => _server.Logs.Any(l => Field(l, "body") == "while offline")));
		Assert.Empty(Directory.GetFiles(Application.persistentDataPath, "temporary_log_*.tmp"));
	}

	[Fact]
	public void TheSettingsServerTurnsLogsOffButNotCrashes()
	{
		// This stops the constructor's SDK and server. Start then replaces _server, so the
		// framework's own Dispose later stops the new server.
		Dispose();
		var settings = Path.GetTempFileName();
		// The copied settings turn log sending off while crash reporting stays on.
		File.WriteAllText(settings, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "logsconf.json")).Replace("\"log\": { \"enable\": true }", "\"log\": { \"enable\": false }"));
		Start(settings);

		LogNCrash.SendInfo("not sent");
		// Only the session log arrives for the info message, while the exception logged through
		// Debug still goes out as FATAL.
		Received(1);
		Debug.LogException(new InvalidOperationException("sent"));

		var logs = Received(2);
		Assert.Equal(new[] { "SESSION", "logncrash-logType" }, logs.Select(l => Field(l, "logType")));
		Assert.Equal("FATAL", Field(logs[1], "logLevel"));
		File.Delete(settings);
	}
}
