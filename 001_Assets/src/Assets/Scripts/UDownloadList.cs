/*
 * A manifest component carried in a downloaded bundle. It holds the serialized item list, runtime
 * counters for succeeded and failed items, and helpers that map the running platform to a target
 * name. Succeeded items leave _items and are recorded in the shared _history. Failed items are
 * counted but stay in _items, and the item, count and remains properties rely on that.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UDownloadList : MonoBehaviour {

	public const int iOS        = 0;
	public const int Android    = 1;
	public const int OSX        = 2;
	public const int Windows    = 3;

	public const string ZipExtension    = ".bytes";
	public const string BundleExtension = ".unity3d";

	/// <summary>
	/// TargetPlatforms and TargetNames are parallel arrays indexed by the iOS to Windows constants
	/// above.
	/// </summary>
	public static RuntimePlatform[] TargetPlatforms = new RuntimePlatform[] {
		RuntimePlatform.IPhonePlayer,
		RuntimePlatform.Android,
		RuntimePlatform.OSXPlayer,
		RuntimePlatform.WindowsPlayer
	};

	public static string[] TargetNames = new string[] {
		"iOS",
		"Android",
		"OSX",
		"Windows"
	};

	public static int targetPlatform {
		get {
			// UnityEditor 指定の Platform だとは区別着かんので0(iOS準拠)で良い
			return Mathf.Min(Mathf.Max(Array.IndexOf(TargetPlatforms, Application.platform), 0), TargetPlatforms.Length - 1);
		}
	}

	public static string targetName {
		get {
			return TargetNames[targetPlatform];
		}
	}

	[Serializable]
	public class Item {
		public string _path;
		public int _version;
		public Bundle _bundle;
		public int _fileSize;
		[NonSerialized]
		public string _cachePath;
		public Item(string path, int version, UDownloadList.Bundle bundle) {
			_path = path;
			_version = version;
			_bundle = bundle;
		}
	}

	public bool _immediate;
	public List<Item> _items;
	[NonSerialized]
	public int _downloadSucceeds;
	[NonSerialized]
	public int _downloadFails;
	[NonSerialized]
	public WWW _www;

	/// <summary>
	/// Shared by all lists and keyed by item path; a later download of the same path replaces the
	/// entry.
	/// </summary>
	public static Dictionary<string, Item> _history = new Dictionary<string, Item>();

	/// <summary>
	/// Gets the item.
	/// </summary>
	/// <value>The item.</value>
	public Item item {
		get {
			return _downloadFails < _items.Count ? _items[_downloadFails] : null;
		}
	}

	/// <summary>
	/// Gets the items.
	/// </summary>
	/// <value>The items.</value>
	public int count {
		get {
			// Gives the original item total, since each success removes an item from _items and
			// increments _downloadSucceeds.
			return _items.Count + _downloadSucceeds;
		}
	}

	/// <summary>
	/// Gets the remains.
	/// </summary>
	/// <value>The remains.</value>
	public int remains {
		get {
			return _items.Count - _downloadFails;
		}
	}

	/// <summary>
	/// Gets the downloads.
	/// </summary>
	/// <value>The downloads.</value>
	public int downloads {
		get {
			return _downloadSucceeds + _downloadFails;
		}
	}

	public void RemoveDownloaded() {
		// Removes the item at index _downloadFails, the first one past the failed items.
		var item = _items[_downloadFails];
		_history[item._path] = item;
		_items.RemoveAt(_downloadFails);
		_downloadSucceeds++;
	}

	public Item FindPath(string path) {
		return _items.Find(i => {
			return i._path == path;
		});
	}

	public void AddPath(string path, int version, Bundle bundle) {
		_items.Add(new Item(path, version, bundle));
	}

	public enum Bundle {
		CompressedBundle,
		UncompressedBundle,
		ZippedBundle,
		ZippedRaw
	}
}
