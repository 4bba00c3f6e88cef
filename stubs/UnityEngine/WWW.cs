// Stand-in for UnityEngine.WWW: fetches file:// and http:// URLs in the background (HttpClient; a POST when data is given)
// and reports isDone, progress, error, bytes, text and the response headers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public partial class WWW : IDisposable
	{
		static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		volatile bool _isDone;
		byte[] _bytes;
		string _error;
		Dictionary<string, string> _headers = new Dictionary<string, string>();

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(postData, headers));
		}

		void Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try {
				var uri = new Uri(url);
				if(uri.IsFile) {
					_bytes = File.ReadAllBytes(uri.LocalPath);
				} else {
					var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
					if(postData != null) {
						request.Content = new ByteArrayContent(postData);
					}
					if(headers != null) {
						foreach(var header in headers) {
							if(!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null) {
								request.Content.Headers.Remove(header.Key);
								request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
						}
					}
					var response = _client.Send(request);
					_headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
					// Only response.Headers are copied here, so content headers such as
					// Content-Type are left out, though Unity lists them.
					foreach(var header in response.Headers) {
						_headers[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
					}
					_bytes = response.Content.ReadAsByteArrayAsync().Result;
					if(!response.IsSuccessStatusCode) {
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			} catch(Exception e) {
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			Fetched();
			_isDone = true;
		}

		partial void Fetched();

		public bool isDone { get { return _isDone; } }
		/// <summary>
		/// Jumps from 0 to 1 when the fetch ends, whereas Unity reports partial progress during a
		/// download.
		/// </summary>
		public float progress { get { return _isDone ? 1f : 0f; } }
		public string error { get { return _isDone ? _error : null; } }
		public byte[] bytes { get { return _isDone && _bytes != null ? _bytes : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Dictionary<string, string> responseHeaders { get { return _headers; } }

		/// <summary>
		/// Does nothing here, whereas Unity's Dispose aborts a request that is still running.
		/// </summary>
		public void Dispose() { }
	}
}
