// The LogNCrash sample screen (SampleScript) against the stand-in settings server and log collector on this machine.
using System;
using System.IO;
using Toast.LogNCrash;
using Toast.LogNCrash.Implementation;
using UnityEngine;

static partial class Program
{
	// Clicks the sample's buttons in turn and prints what the collector received for each; then, offline, the queue files.
	static void LogNCrashScene()
	{
		Console.WriteLine("== LogNCrash");
		// Queue files left in persistentDataPath by an earlier run are deleted first, so the
		// offline step further down lists only what this run queued.
		foreach(var file in Directory.GetFiles(Application.persistentDataPath, "temporary_log_*.tmp")) {
			File.Delete(file);
		}
		var server = new LogNCrashServer(Path.Combine(AppContext.BaseDirectory, "logsconf.json"));
		LogNCrashSettings.AppKey = "sample-appkey";
		LogNCrashSettings.Version = "1.0.0";
		LogNCrashSettings.Uri = server.Url;
		LogNCrashSettings.SettingUri = server.Url;
		new GameObject("Sample").AddComponent<SampleScript>();

		int seen = 0;
		// Some labels repeat; each click is followed by PrintReceived, which prints only logs that
		// arrived since the previous click, so a click that sends nothing prints nothing after its
		// own line.
		foreach(var label in new[] { "Init", "SendMessage", "DivideByZeroException", "NULLPointException", "NULLPointException", "IndexOut", "FormatException",
			"Warn", "Warn", "Error", "Error", "AddCustomField", "SendMessage", "RemoveCustomField", "SendMessage",
			"Handled Info", "Handled warn", "Handled error", "Handled fatal", "Handled debug" }) {
			Console.WriteLine("-- click " + label);
			GUI.Click(label);
			seen = PrintReceived(server, seen);
		}

		Console.WriteLine("-- collector stopped, device offline; click SendMessage");
		// With the server disposed and reachability NotReachable, the SendMessage below has no
		// collector to reach; after one frame the temporary_log files are read and printed as they
		// are.
		server.Dispose();
		Application.internetReachability = NetworkReachability.NotReachable;
		GUI.Click("SendMessage");
		PlayerLoop.Frame();
		foreach(var file in Directory.GetFiles(Application.persistentDataPath, "temporary_log_*.tmp")) {
			Console.WriteLine("queued in " + Path.GetFileName(file) + ": " + File.ReadAllText(file).Trim());
		}

		Console.WriteLine("-- collector back, device online; click Init: the queue is sent");
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// A new server starts with an empty Logs list, so counting restarts at 0 in the
		// PrintReceived call below.
		server = new LogNCrashServer(Path.Combine(AppContext.BaseDirectory, "logsconf.json"));
		LogNCrashSettings.Uri = server.Url;
		LogNCrashSettings.SettingUri = server.Url;
		GUI.Click("Init");
		PrintReceived(server, 0);
		Console.WriteLine("queue files left: " + Directory.GetFiles(Application.persistentDataPath, "temporary_log_*.tmp").Length);
		server.Dispose();
		PlayerLoop.Clear();
	}

	// Runs frames until the collector holds more than the logs seen (or a while), prints the new ones; returns the count.
	static int PrintReceived(LogNCrashServer server, int seen)
	{
		// Runs up to 100 frames until a new log is in and the manager is initialized; the second
		// call's condition never holds, so it always runs its full 20 frames and catches logs that
		// come in just after.
		PlayerLoop.FramesUntil(() => server.Logs.Count > seen && LogNCrashManager.Instance.isInitialized, 100);
		PlayerLoop.FramesUntil(() => false, 20);
		var logs = server.Logs;
		// Example: with seen 3 and 5 logs, entries 3 and 4 are printed and 5 is returned.
		for(; seen < logs.Count; ++seen) {
			var log = logs[seen];
			// A HANDLED log's DmpData is Base64 text; only the first line of its UTF-8 decoding is
			// printed.
			Console.WriteLine("collector got: " + log["logLevel"] + " " + log["logType"] + " \"" + log["body"] + "\""
				+ (log["AddCustomField"] != null ? " AddCustomField=" + log["AddCustomField"] : "")
				+ (log["logType"].ToString() == "HANDLED" ? " dump: " + System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(log["DmpData"].ToString())).Split('\n')[0] : ""));
		}
		return seen;
	}
}
