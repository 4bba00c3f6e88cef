// Stand-in for Toast's LogNCrash servers (the settings server and the log collector) on 127.0.0.1, port free:
// GET /v2/<appKey>/logsconf answers that app key's entry of its settings file ({} for an unknown key),
// POST /v2/log keeps each JSON log it receives (Logs). Started by the host, in-process (HttpListener).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class LogNCrashServer : IDisposable
{
	readonly HttpListener _listener = new HttpListener();
	readonly JsonObject _settings;
	readonly List<JsonObject> _logs = new List<JsonObject>();

	public string Url { get; private set; }

	public LogNCrashServer(string settingsFile)
	{
		_settings = JsonNode.Parse(File.ReadAllText(settingsFile)).AsObject();
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Url = "http://127.0.0.1:" + port;
		_listener.Prefixes.Add(Url + "/");
		_listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>The logs received so far, in order.</summary>
	public List<JsonObject> Logs { get { lock(_logs) { return new List<JsonObject>(_logs); } } }

	void Serve()
	{
		while(_listener.IsListening) {
			HttpListenerContext context;
			try {
				context = _listener.GetContext();
			} catch(Exception) {
				return;
			}
			var request = context.Request;
			var path = request.Url.AbsolutePath.Split('/');
			string answer = null;
			if(request.HttpMethod == "GET" && path.Length == 4 && path[1] == "v2" && path[3] == "logsconf") {
				JsonNode entry;
				answer = _settings.TryGetPropertyValue(path[2], out entry) ? entry.ToJsonString() : "{}";
			} else if(request.HttpMethod == "POST" && request.Url.AbsolutePath == "/v2/log") {
				var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
				lock(_logs) {
					_logs.Add(JsonNode.Parse(body).AsObject());
				}
				answer = "{\"header\":{\"isSuccessful\":true,\"resultCode\":0,\"resultMessage\":\"Success\"}}";
			}
			context.Response.StatusCode = answer == null ? 404 : 200;
			var bytes = Encoding.UTF8.GetBytes(answer ?? "");
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	public void Dispose() { _listener.Close(); }
}
