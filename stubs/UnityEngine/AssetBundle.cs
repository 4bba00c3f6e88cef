// Stand-in for UnityEngine.AssetBundle, TextAsset, Caching, WWW.assetBundle and WWW.LoadFromCacheOrDownload.
// Bundle format (the stand-in's own, the plainest that carries what the game reads): UTF-8 JSON naming the main asset, either
//   a TextAsset:  {"name": "data", "bytes": "<base64>"}
//   a GameObject: {"name": "list", "components": {"UDownloadList": {"_immediate": true, "_items": [{"_path": "a", "_version": 1, "_bundle": 0}]}}}
// Components are found by class name; their public fields (not [NonSerialized]) are set from the bundle as Unity's deserialisation does:
// objects filled without running constructors, lists from arrays, enums as numbers. The GameObject is an asset, out of the scene.
// Caching keeps each bundle fetched by LoadFromCacheOrDownload on disk: <temp>/unity-standin/bundles/<SHA-1 of the url>/<version>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		public TextAsset(byte[] bytes) { this.bytes = bytes; }

		public byte[] bytes { get; private set; }
	}

	public partial class AssetBundle : Object
	{
		public Object mainAsset { get; private set; }

		public void Unload(bool unloadAllLoadedObjects)
		{
			if(unloadAllLoadedObjects) {
				DestroyImmediate(mainAsset, true);
			}
			DestroyImmediate(this);
		}

		/// <summary>Host side, as the editor's bundle build does: the bytes of a bundle whose main asset is the TextAsset or GameObject given.</summary>
		public static byte[] Build(Object mainAsset)
		{
			var root = new JsonObject { ["name"] = mainAsset.name };
			var text = mainAsset as TextAsset;
			if(text != null) {
				root["bytes"] = Convert.ToBase64String(text.bytes);
			} else {
				var components = new JsonObject();
				foreach(var component in ((GameObject)mainAsset)._components.Where(c => !(c is Transform))) {
					var fields = new JsonObject();
					foreach(var field in Serialized(component.GetType())) {
						fields[field.Name] = JsonSerializer.SerializeToNode(field.GetValue(component), field.FieldType, _options);
					}
					components[component.GetType().Name] = fields;
				}
				root["components"] = components;
			}
			return Encoding.UTF8.GetBytes(root.ToJsonString());
		}

		static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

		static IEnumerable<FieldInfo> Serialized(Type type)
		{
			return type.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsDefined(typeof(NonSerializedAttribute)));
		}

		/// <summary>Reads a bundle's bytes; null when they are not a bundle, as Unity gives.</summary>
		internal static AssetBundle Read(byte[] bytes)
		{
			try {
				using(var document = JsonDocument.Parse(bytes)) {
					var root = document.RootElement;
					var name = root.GetProperty("name").GetString();
					JsonElement data;
					if(root.TryGetProperty("bytes", out data)) {
						return new AssetBundle { mainAsset = new TextAsset(data.GetBytesFromBase64()) { name = name } };
					}
					var gameObject = new GameObject(name);
					gameObject._asset = true;
					PlayerLoop._objects.Remove(gameObject);
					foreach(var component in root.GetProperty("components").EnumerateObject()) {
						var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(component.Name)).First(t => t != null);
						Fill(gameObject.AddComponent(type), component.Value);
					}
					return new AssetBundle { mainAsset = gameObject };
				}
			} catch(Exception e) {
				Debug.LogError("not an asset bundle: " + e.Message);
				return null;
			}
		}

		static void Fill(object target, JsonElement fields)
		{
			var serialized = Serialized(target.GetType()).ToDictionary(f => f.Name);
			foreach(var pair in fields.EnumerateObject()) {
				FieldInfo field;
				if(serialized.TryGetValue(pair.Name, out field)) {
					field.SetValue(target, Value(pair.Value, field.FieldType));
				}
			}
		}

		static object Value(JsonElement element, Type type)
		{
			if(element.ValueKind == JsonValueKind.Null) {
				return null;
			}
			if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				foreach(var item in element.EnumerateArray()) {
					list.Add(Value(item, type.GetGenericArguments()[0]));
				}
				return list;
			}
			if(type.IsClass && type != typeof(string)) {
				var value = RuntimeHelpers.GetUninitializedObject(type);
				Fill(value, element);
				return value;
			}
			return element.Deserialize(type);
		}
	}

	public static partial class Caching
	{
		internal static string PathOf(string url, int version)
		{
			var key = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
			return Path.Combine(Path.GetTempPath(), "unity-standin", "bundles", key, version.ToString());
		}

		public static bool IsVersionCached(string url, int version) { return File.Exists(PathOf(url, version)); }
	}

	public partial class WWW
	{
		string _cacheFile;
		AssetBundle _assetBundle;

		WWW(string url, string cacheFile)
		{
			this.url = url;
			if(File.Exists(cacheFile)) {
				_bytes = File.ReadAllBytes(cacheFile);
				_isDone = true;
			} else {
				_cacheFile = cacheFile;
				System.Threading.Tasks.Task.Run(() => Fetch(null, null));
			}
		}

		/// <summary>Serves the url's bundle at this version from the cache, or downloads it and keeps it there.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, Caching.PathOf(url, version)); }

		// Called by Fetch before the download is reported done.
		partial void Fetched()
		{
			if(_cacheFile != null && _error == null) {
				Directory.CreateDirectory(Path.GetDirectoryName(_cacheFile));
				File.WriteAllBytes(_cacheFile, _bytes);
			}
		}

		public AssetBundle assetBundle {
			get {
				if((object)_assetBundle == null && _isDone && _error == null) {
					_assetBundle = AssetBundle.Read(_bytes);
				}
				return _assetBundle;
			}
		}
	}
}
