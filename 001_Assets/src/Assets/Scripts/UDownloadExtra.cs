/*
 * Helpers UDownload uses to walk a UDownloadList. NextItem assigns the next item to a job slot,
 * skipping rejected and already cached items. IsCached checks Unity's cache or the size.version
 * files written for zipped items. Remains and RemoveDownloaded keep the list counters.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public static class UDownloadExtra {
	public static bool IsCached(this UDownloadList.Item item, UDownload.Node node, string url) {
		if(!node._list._immediate) {
			if(Caching.IsVersionCached(url, item._version)) {
				if(item._bundle == UDownloadList.Bundle.CompressedBundle || item._bundle == UDownloadList.Bundle.UncompressedBundle) {
					return true;
				}
			}
			else {
				return false;
			}
		}
		return item.IsCached(node._caches, url);
	}

	public static bool IsCached(this UDownloadList.Item item, Dictionary<string, int[]> caches, string url) {
		if (caches == null) {
			return false;
		}
		int[] data;
		if (!caches.TryGetValue(item._cachePath, out data)) {
			return false;
		}
		try {
			var file = new FileInfo(item._cachePath + '/' + data[1] + '.' + data[0]);
			if (file.Exists) {
				if (data[0] == item._version) {
					int size = (int)file.Length;
					// The file must be at least the recorded size and less than ten times it, so a
					// recorded 1000 accepts 1000 to 9999 bytes. Otherwise, or on a version
					// mismatch, the file is deleted.
					if (data[1] <= size && data[1] * 0xa > size) {
						return true;
					}
				}
				file.Delete();
			}
			else if (Directory.Exists(item._cachePath)) {
				Directory.Delete(item._cachePath, true);
			}
			else if (File.Exists(item._cachePath)) {
				File.Delete(item._cachePath);
			}
		} catch (System.Exception) {
			return false;
		}
		return false;
	}

	public static void NextItem(this UDownloadList list, int job) {
		var node = UDownload._jobs[job]._node;
		// Succeeded items are removed from the list, so the scan starts after the failed and
		// in-flight ones.
		int i = list._downloadFails + node._items;
		while(i < list._items.Count) {
			var item = list._items[i];
			var bJudgeSuccess = node.Evaluator(item._path);
			if(!bJudgeSuccess.HasValue) {
				node._paused = true;
				UDownload._jobs[job]._item = null;
				return;
			}
			if(!bJudgeSuccess.Value) {
				list._downloadFails++;
				++i;
				continue;
			}
			UDownload._jobs[job]._item = item;
			if(item._bundle == UDownloadList.Bundle.ZippedBundle || item._bundle == UDownloadList.Bundle.ZippedRaw) {
				// Zipped items download from the manifest's base URL: cache path
				// ".../ui_icon.unity3d" gives "<base>ui_icon.unity3d.bytes.unity3d".
				UDownload._jobs[job]._url = node._path + Path.GetFileName(item._cachePath) + UDownloadList.ZipExtension + UDownloadList.BundleExtension;
				if(item.IsCached(node, UDownload._jobs[job]._url)) {
					var cache = node._caches[item._cachePath];
					item._cachePath += "/" + cache[1] + '.' + cache[0];
					node.Loader(item._path, job);
					list.RemoveDownloaded(item);
					// No increment is needed, because the removal shifts the next item into index
					// i.
					continue;
				}
			}
			else {
				UDownload._jobs[job]._url = item._cachePath;
				// Cached non-zipped items are skipped only when the node has no loader.
				if(node._loader == null && item.IsCached(node, UDownload._jobs[job]._url)) {
					list.RemoveDownloaded(item);
					continue;
				}
			}
			break;
		}
		if(i >= list._items.Count)
			UDownload._jobs[job]._item = null;
	}

	public static bool Remains(this UDownloadList list, int items) {
		// True while unassigned items exist: 10 items, 2 failed and 3 in flight gives true.
		return list._items.Count > list._downloadFails + items;
	}

	public static void RemoveDownloaded(this UDownloadList list, UDownloadList.Item item) {
		UDownloadList._history[item._path] = item;
		list._items.Remove(item);
		list._downloadSucceeds++;
	}
}
