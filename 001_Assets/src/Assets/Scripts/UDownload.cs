/*
 * Runs a queue of downloads over a pool of job slots, advanced step by step by calls to Iterate.
 * Queue appends a node with callbacks. QueueList appends a node whose first download is a bundle
 * holding a UDownloadList manifest; IterateList then expands that manifest into per-item downloads
 * that several slots can share. Each Job moves from Initial to an optional Finding step and then
 * to Downloading, calling the node's validator, completer and loader as results arrive. Cancel
 * clears the queue and resets every slot.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


public class UDownload {

	public enum DOWNLOAD_TYPE
	{
		NONE = 0,
		PHOTO,
		MUL
	}
	/// <summary>
	/// The schemes.
	/// </summary>
	public const string HttpScheme         = "http://";
	public const string HttpsScheme        = "https://";
	public const string FileScheme         = "file://";
	public const string TextureExtension   = ".png";

    /// <summary>
    /// Appended to Application.temporaryCachePath with no separator, so a non-empty value needs its
    /// own leading separator.
    /// </summary>
    public static string DownloadDirectory = string.Empty;

	/// <summary>
	/// The jobs.
	/// </summary>
	public static Job[] _jobs;

	/// <summary>
	/// Only one zipped-item bundle is kept loaded between calls; IterateList unloads the previous
	/// one before it loads the next.
	/// </summary>
	private static AssetBundle _zippedBundle;

	/// <summary>
	/// The queue.
	/// </summary>
	public static List<Node> _queue = new List<Node>();

	/// <summary>
	/// The count.
	/// </summary>
	public static int _count = 4;

	/// <summary>
	/// Lowercase hex, two digits per byte: {0x0A, 0xFF} gives "0aff", and an empty array gives an
	/// empty string.
	/// </summary>
	public static string ToString(byte[] bytes) {
		var hex = new StringBuilder();
		foreach (var b in bytes) {
			hex.Append(b.ToString("x2"));
		}
		return hex.ToString();
	}

	public static bool justQueued {
		get {
			return _queue.Count == 1;
		}
	}

	/// <summary>
	/// Gets the url.
	/// </summary>
	/// <value>The url.</value>
	public static string url {
		get {
			return _queue.Count > 0 ? _queue[0]._url : string.Empty;
		}
	}

	/// <summary>
	/// Queue the specified download.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="completer">Action.</param>
	/// <param name="validator">Validator.</param>
	/// <param name="finder">Finder.</param>
	public static void Queue(string url , Action<int> completer , Func<int , bool> validator , Func<int , IEnumerator<bool?>> finder , DOWNLOAD_TYPE downloadType) {
		var node         = new Node();
		node._url        = url;
		node._completer  = completer;
		node._validator  = validator;
		node._finder     = finder;
		node._downloadType = downloadType;
		_queue.Add(node);
	}

	/// <summary>
	/// Queues the list.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="completer">Action.</param>
	/// <param name="validator">Validator.</param>
	/// <param name="loader">Loader.</param>
	/// <param name="evaluator">Evaluator.</param>
	public static void QueueList(string url , Action<int> __completer, Func<int , bool> validator , Action<string , int> loader , Func<string , bool?> evaluator) {
		// The wrapped completer runs IterateList, which first expands the manifest and later
		// handles each item result, forwarding to __completer. The loader and evaluator go onto
		// the node Queue just appended, which is the last element.
		Queue(url , (int job) => {
			IterateList(job, __completer);
		} , validator , null , DOWNLOAD_TYPE.MUL);
		var node = _queue[_queue.Count - 1];
		node._loader = loader;
		node._evaluator = evaluator;
	}

	/// <summary>
	/// Cancel this instance.
	/// </summary>
	public static WWW[] Cancel() {
		var remains = new List<WWW>();
		for(var i = 0 ; i < _queue.Count ; ++i) {
			if(_queue[i]._list != null) {
				// Destroys each loaded manifest object, with asset destruction allowed.
				UnityEngine.Object.DestroyImmediate(_queue[i]._list, true);
			}
		}
		_queue.Clear();
		if(_jobs != null) {
			for(var i = 0 ; i < _jobs.Length ; ++i) {
				_jobs[i]._state = State.Initial;
				_jobs[i]._url = null;
				if(_jobs[i]._www != null) {
					// Unfinished requests are returned undisposed so the caller decides how to end
					// them; finished ones are disposed here.
					if(!_jobs[i]._www.isDone)
						remains.Add(_jobs[i]._www); // should be aborted if action not done
					else
						_jobs[i]._www.Dispose();
					_jobs[i]._www = null;
				}
				_jobs[i]._node = null;
				_jobs[i]._finding = null;
				_jobs[i]._item = null;
				_jobs[i]._retries = 0;
			}
		}
		return remains.ToArray();
	}

	/// <summary>
	/// Iterate this instance.
	/// </summary>
	public static bool Iterate() {
		const bool yes = true;
		var busy = false;

		// Growing adds empty Initial slots and keeps the existing ones; shrinking drops the tail
		// slots.
		Array.Resize(ref _jobs, _count);
		// i advances only when a slot must wait. After a state change, the same slot is handled
		// again in this pass, so a freed slot can take new work at once. The return value is true
		// if any slot is still working.
		for(int i = 0 ; i < _count ; ) {
			var node = _jobs[i]._node;
			switch(_jobs[i]._state) {
			case State.Initial:
				// An idle slot with an empty queue ends the pass, so later slots are not visited
				// until the next call.
				if(_queue.Count <= 0) {
					return busy;
				}
				if(node == null) {
					// Takes the first node no slot holds, or a list node that still has unassigned
					// items so that several slots share it. Example: 10 items, 2 failed and 3 in
					// flight still counts as remaining (10 > 5).
					node = _queue.Find(n => {
						return Array.FindIndex(_jobs, j => {
							return j._node == n;
						}) < 0 || (n._list != null && n._list.Remains(n._items));
					});
					_jobs[i]._node = node;
				}
				if(node == null || node._paused) {
					++i;
					continue;
				}
				// No manifest yet, as for a plain download or the list's own bundle, so the node
				// URL itself is fetched.
				if(node._list == null) {
					_jobs[i]._url = node._url;
					_jobs[i]._finding = node.Finder(i);
				}
				else if(_jobs[i]._item == null) {
					// NextItem sets this slot's _item and _url, skipping items that are cached or
					// rejected by the evaluator; a null evaluator answer pauses the node.
					node._list.NextItem(i);
					if(node._paused) {
						busy |= yes;
						++i;
						continue;
					}
					// No item left for this slot, so it reports, frees itself, and drops the node
					// once no other slot holds it. continue re-runs Initial for the same slot.
					if(_jobs[i]._item == null) {
						node.Completer(i);
						_jobs[i]._node = null;
						if(Array.FindIndex(_jobs, j => {
							return j._node == node;
						}) < 0) {
							UnityEngine.Object.DestroyImmediate(node._list, true);
							_queue.Remove(node);
						}
						continue;
					}
					// _items counts items handed to slots and not yet finished; NextItem and
					// Remains use it as an offset.
					++node._items;
					_jobs[i]._finding = node.Finder(i);
				}
				if(_jobs[i]._finding != null)
					_jobs[i]._state = State.Finding;
				else
					_jobs[i].Start(false);
				break;
			case State.Finding:
				// The finder yields null while still working, and true or its end to proceed.
				// Start(true) reuses an existing _www instead of opening a new request.
				var moved = _jobs[i]._finding.MoveNext();
				if(moved && !_jobs[i]._finding.Current.HasValue) {
					busy |= yes;
					++i;
				}
				else if(!moved || _jobs[i]._finding.Current.Value) {
					_jobs[i]._finding = null;
					_jobs[i].Start(true);
				}
				else {
					// The completer sees the failure state before the slot returns to Initial.
					_jobs[i]._state = _jobs[i]._finding.Current.HasValue ? State.Failed : State.Cancelled;
					node.Completer(i);
					_jobs[i]._finding = null;
					_jobs[i]._node = null;
					if(node._list == null || !node._list.Remains(node._items)) {
						if(Array.FindIndex(_jobs, j => {
							return j._node == node;
						}) < 0) {
							if(node._list != null)
								UnityEngine.Object.DestroyImmediate(node._list, true);
							_queue.Remove(node);
						}
					}
					_jobs[i]._state = State.Initial;
				}
				break;
			case State.Downloading:
				// Progress returns false after 30 seconds without change once some progress was
				// seen; the stalled job is then Cancelled.
				if(!_jobs[i]._www.isDone) {
					if(_jobs[i].Progress()) {
						busy |= yes;
						++i;
						continue;
					}
					_jobs[i]._state = State.Cancelled;
				}
				else if(!node.Validator(i)) {
					// A rejected result with no WWW error counts as Failed, and one with an error
					// counts as Cancelled.
					_jobs[i]._state = string.IsNullOrEmpty(_jobs[i]._www.error) ? State.Failed : State.Cancelled;
				}
				// Called for every finished download, with the state still Downloading on success.
				// For list nodes this is IterateList.
				node.Completer(i);
				if(node == null || node._paused) {
					busy |= yes;
					++i;
					continue;
				}
				_jobs[i].Stop();
				// A positive _retries keeps the item and node, so the next Initial pass starts the
				// same URL again, since _finding is null.
				if(_jobs[i]._retries <= 0) {
					_jobs[i]._item = null;
					if(node._list == null || !node._list.Remains(node._items)) {
						_jobs[i]._node = null;
						if(Array.FindIndex(_jobs, j => {
							return j._node == node;
						}) < 0) {
							if(node._list != null)
								UnityEngine.Object.DestroyImmediate(node._list, true);
							_queue.Remove(node);
						}
					}
				}
				break;
			}
		}
		return busy;
	}

	/// <summary>
	/// Gets the temporary cache path.
	/// </summary>
	/// <returns>The temporary cache path.</returns>
	public static string GetTemporaryCachePath() {
		var path = Application.temporaryCachePath + DownloadDirectory;
		return path;
	}

	/// <summary>
	/// Iterates the list.
	/// </summary>
	/// <param name="job">Job.</param>
	/// <param name="completer">Completer.</param>
	private static void IterateList(int job, Action<int> completer) {
		// Runs as the completer of a list node. The first call handles the manifest bundle, and
		// later calls handle one item result each. The final completer fires once nothing is in
		// flight or unassigned.
		var node = _jobs[job]._node;
		var list = node._list;
		var item = _jobs[job]._item;
		if(list == null) {
			if(_jobs[job]._state == State.Failed || _jobs[job]._state == State.Cancelled) {
				if(completer != null) completer(job);
				return;
			}
			AssetBundle bundle = _jobs[job]._www.assetBundle;
			if(bundle == null)
			{
				_jobs[job]._state = State.Failed;
				if(completer != null) completer(job);
				return;
			}
			UnityEngine.Object main = bundle.mainAsset;
			if(main is GameObject) {
				// The manifest is the UDownloadList on the bundle's main GameObject. Unload(false)
				// frees the bundle but keeps that object. The list takes over the manifest WWW so
				// that Stop does not dispose it.
				list = (main as GameObject).GetComponent<UDownloadList>();
				node._list = list;
				bundle.Unload(false);
				list._www = _jobs[job]._www;
				_jobs[job]._www = null;
				var root = GetTemporaryCachePath();
				if(list._immediate) {
					// For immediate lists, existing cache files are indexed by directory.
					// ".../a_b.unity3d/1234.7" maps ".../a_b.unity3d" to {7, 1234}, that is,
					// version then size. Names without a dot are skipped.
					node._caches = new Dictionary<string, int[]>();
					Directory.CreateDirectory(root);
					foreach(var cachePath in ListCaches(root, node._list)) {
						var pivot = cachePath.LastIndexOf(Path.DirectorySeparatorChar);
						var split = cachePath.Substring(pivot + 1).Split('.');
						if (split.Length <= 1) {
							continue;
						}
						int version;
						int size;
						if(int.TryParse(split[1], out version) && int.TryParse(split[0], out size)) {
							node._caches[cachePath.Substring(0, pivot)] = new int[] {version, size};
						}
					}
				}
				node._path = node._url.Substring(0, node._url.LastIndexOf('/') + 1);
				foreach(var cItem in list._items) {
					// Zipped items get a local cache path under the root, with .unity3d added for
					// ZippedBundle. Other items get a remote bundle URL relative to the manifest.
					// Item path "ui/icon" becomes "ui_icon".
					var path = cItem._path.Replace('/', '_');
					if(cItem._bundle == UDownloadList.Bundle.ZippedBundle || cItem._bundle == UDownloadList.Bundle.ZippedRaw) {
						cItem._cachePath = root + Path.DirectorySeparatorChar + path;
						if(cItem._bundle == UDownloadList.Bundle.ZippedBundle) {
							cItem._cachePath += UDownloadList.BundleExtension;
						}
					}
					else {
						cItem._cachePath = node._path + path + UDownloadList.BundleExtension;
					}
				}
			}
			else {
				_jobs[job]._state = State.Failed;
				if(completer != null) completer(job);
				bundle.Unload(true);
				return;
			}
		}
		else if(_jobs[job]._state == State.Failed || _jobs[job]._state == State.Cancelled) {
			// The loader learns of the failure through the job state. Without retries, the item
			// counts as failed and leaves the in-flight count, but it stays in the list.
			node.Loader(item._path, job);
			if(_jobs[job]._retries <= 0) {
				list._downloadFails++;
				node._items--;
			}
		}
		else if(!node._paused && item != null) {
			switch(item._bundle) {
			case UDownloadList.Bundle.CompressedBundle :
			case UDownloadList.Bundle.UncompressedBundle :
				node.Loader(item._path, job);
				node._items--;
				list.RemoveDownloaded(item);
                break;
			case UDownloadList.Bundle.ZippedBundle :
			case UDownloadList.Bundle.ZippedRaw :
				// The state is saved because an extraction failure sets Failed only for the loader
				// call; afterwards the original state is restored.
				var state = _jobs[job]._state;
				if(_zippedBundle != null) {
					_zippedBundle.Unload(true);
				}
				_zippedBundle = _jobs[job]._www.assetBundle;
				if(_zippedBundle != null && _zippedBundle.mainAsset is TextAsset) {
					var asset = _zippedBundle.mainAsset as TextAsset;
					if(asset != null) {
						var zipBytes = asset.bytes;
						_zippedBundle.Unload(true);
						_zippedBundle = null;
						// Only the archive's first local entry is extracted. Paths ending in
						// .bytes or .unity3d become a directory holding one file named
						// size.version, the form ListCaches and IsCached read.
						var zipArchive = new UZip.Archive(zipBytes);
						var zipEntry = zipArchive.ReadLocal();
						if(item._cachePath.EndsWith(UDownloadList.ZipExtension) || item._cachePath.EndsWith(UDownloadList.BundleExtension)) {
							Directory.CreateDirectory(item._cachePath);
							item._cachePath += "/" + zipEntry.Size + "." + item._version;
						}
						using(var file = new FileStream(item._cachePath, FileMode.Create)) {
							zipArchive.ExtractLocal(zipEntry, file);
						}
					}
					else {
						_zippedBundle.Unload(true);
						_zippedBundle = null;
						_jobs[job]._state = State.Failed;
					}
				}
				else {
					if(_zippedBundle != null) {
						_zippedBundle.Unload(true);
						_zippedBundle = null;
					}
					_jobs[job]._state = State.Failed;
				}
				node.Loader(item._path, job);
				_jobs[job]._state = state;
				// Without retries, the item is removed as downloaded even when extraction set
				// Failed.
				if(_jobs[job]._retries <= 0) {
					node._items--;
					list.RemoveDownloaded(item);
				}
				break;
			}
		}
		// Completion requires that the node is not paused, nothing is in flight and nothing is
		// unassigned.
		if(!node._paused && node._items == 0 && !list.Remains(node._items)) {
			// HACK: on Completed, www object may be recycled into new Job then AssetBundle could be Unload
			if(completer != null) {
				// For this one call, the completer sees the manifest WWW in place of the job's
				// own.
				var job_www = _jobs[job]._www;
				_jobs[job]._www = list._www;
				completer(job);
				_jobs[job]._www = job_www;
			}
			if(list._www != null) {
				list._www.Dispose();
				list._www = null;
			}
		}
	}

	/// <summary>
	/// Lists the caches.
	/// </summary>
	/// <returns>The caches.</returns>
	/// <param name="path">Path.</param>
	/// <param name="downloadList">Download list.</param>
	public static List<string> ListCaches(string path, UDownloadList downloadList) {
		// Checks the directory root/<path with '/' as '_'>.unity3d for each item and keeps its
		// file only when exactly one exists; any IO error skips that item.
		var caches = new List<string>();
		for(var i = 0 ; i < downloadList._items.Count ; ++i) {
			var item = downloadList._items[i];
			var location = path + Path.DirectorySeparatorChar + item._path.Replace('/', '_') + UDownloadList.BundleExtension;
			if(!Directory.Exists(location))
				continue;
			try {
				var files = Directory.GetFiles(location, "*.*");
				if (files.Length == 1) {
					caches.Add(files[0]);
				}
			} catch (Exception) {
			}
		}
		return caches;
	}

	/// <summary>
	/// Node.
	/// </summary>
	public class Node {
		public string _url;
		public Action<int> _completer;
		public Func<int , bool> _validator;
		public Func<int , IEnumerator<bool?>> _finder;
		public UDownloadList _list;
		public int _items;
		public Dictionary<string , int[]> _caches;
		public Action<string , int> _loader;
		public Func<string , bool?> _evaluator;
		public string _path;
		public bool _paused;
		public UDownload.DOWNLOAD_TYPE _downloadType;

		/// <summary>
		/// When a callback is missing, these wrappers do nothing: Validator and Evaluator default
		/// to true, and Finder returns null, which means no Finding step.
		/// </summary>
		public void Completer(int job) {
			if(_completer != null)
				_completer(job);
		}

		public bool Validator(int job) {
			if(_validator != null)
				return _validator(job);
			return true;
		}

		public IEnumerator<bool?> Finder(int job) {
			return _finder != null ? _finder(job) : null;
		}

		public void Loader(string asset , int job) {
			if(_loader != null)
				_loader(asset, job);
		}

		public bool? Evaluator(string asset) {
			return _evaluator != null ? _evaluator(asset) : true;
		}
	}

	/// <summary>
	/// State.
	/// </summary>
	public enum State {
		Initial,
		Finding,
		Downloading,
		Failed,
		Cancelled
	}

	/// <summary>
	/// Job.
	/// </summary>
	public struct Job {
		public State _state;
		public string _url;
		public WWW _www;
		public float _progress;
		public float _time;
		public Node _node;
		public IEnumerator<bool?> _finding;
		public UDownloadList.Item _item;
		public int _retries;

		/// <summary>
		/// Start this instance.
		/// </summary>
		public void Start(bool resuming) {
			_state = State.Downloading;
			if(!resuming || _www == null) {
				if(_item == null)
					_www = new WWW(_url);
				else if(_node._list._immediate) {
					_www = new WWW(_url);
				}
				else
					_www = WWW.LoadFromCacheOrDownload(_url, _item._version);
			}
			_progress = 0.0f;
			_time = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Progress this instance.
		/// </summary>
		public bool Progress() {
			if(_progress != _www.progress) {
				_progress = _www.progress;
				_time = Time.realtimeSinceStartup;
			}
			else if(_progress > 0.0f && Time.realtimeSinceStartup - _time > 30.0f) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Stop this instance.
		/// </summary>
		public void Stop() {
			// Returns the slot to Initial and disposes its request.
			_state = State.Initial;
			if(_www != null) {
				_www.Dispose();
				_www = null;
			}
		}
	}
}
