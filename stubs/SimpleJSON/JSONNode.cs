// Stand-in for SimpleJSON (JSONNode, JSON), the JSON library the LogNCrash SDK ships: only the members the SDK and its
// sample call, handing on to System.Text.Json. A missing key reads as a node equal to null, with Count 0.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Toast.LogNCrash.Implementation
{
	public class JSONNode
	{
		static readonly JsonSerializerOptions _options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		readonly JsonNode _node;

		internal JSONNode(JsonNode node) { _node = node; }

		public JSONNode this[string key] {
			get {
				JsonNode value = null;
				var o = _node as JsonObject;
				if(o != null) {
					o.TryGetPropertyValue(key, out value);
				}
				return new JSONNode(value);
			}
			set { Add(key, value); }
		}

		public JSONNode this[int index] {
			get {
				var a = _node as JsonArray;
				// A negative index throws here; SimpleJSON gives a node equal to null for any
				// index outside the array.
				return new JSONNode(a != null && index < a.Count ? a[index] : null);
			}
		}

		public int Count {
			get {
				var o = _node as JsonObject;
				var a = _node as JsonArray;
				return o != null ? o.Count : a != null ? a.Count : 0;
			}
		}

		public void Add(string key, JSONNode item)
		{
			((JsonObject)_node)[key] = item == null || item._node == null ? null : item._node.DeepClone();
		}

		public static implicit operator JSONNode(string s) { return new JSONNode(s == null ? null : JsonValue.Create(s)); }

		public static implicit operator string(JSONNode n)
		{
			if(n == null) {
				return null;
			}
			// Objects and arrays give JSON text here; SimpleJSON gives them an empty string.
			return n._node.GetValueKind() == JsonValueKind.String ? n._node.GetValue<string>() : n._node.ToJsonString();
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if(b == null) {
				return (object)a == null || a._node == null;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		public override string ToString() { return _node == null ? "" : _node.ToJsonString(_options); }
	}

	public static class JSON
	{
		public static JSONNode Parse(string text) { return new JSONNode(JsonNode.Parse(text)); }
	}
}
