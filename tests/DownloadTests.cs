using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;
using Bundle = UDownloadList.Bundle;

// UDownload over file:// URLs of bundles written into a temporary folder; the frames call UDownload.Iterate() as the game does.
public class DownloadTests : IDisposable
{
	string _folder = Directory.CreateTempSubdirectory("udownload-").FullName;
	Dictionary<string, string> _loaded = new Dictionary<string, string>();
	/// <summary>
	/// Counts completer calls. Run waits for this to rise above zero, so a test resets it to 0
	/// before every further Run.
	/// </summary>
	int _completed;

	public DownloadTests() { UDownload.DownloadDirectory = "/" + Path.GetFileName(_folder); }

	public void Dispose()
	{
		UDownload.Cancel();
		PlayerLoop.Clear();
		Directory.Delete(_folder, true);
		if(Directory.Exists(UDownload.GetTemporaryCachePath())) {
			Directory.Delete(UDownload.GetTemporaryCachePath(), true);
		}
	}

	string Url(string name) { return new Uri(Path.Combine(_folder, name)).AbsoluteUri; }

	/// <summary>
	/// Writes a bundle whose main asset is a TextAsset of the content. When zipped, the content is
	/// first packed as one entry named "content", and the zip's bytes become the text.
	/// </summary>
	void Serve(string name, byte[] content, bool zipped = false)
	{
		if(zipped) {
			var bytes = new MemoryStream();
			// The archive must be disposed before ToArray, because a ZipArchive in Create mode
			// writes its central directory only on dispose.
			using(var zip = new ZipArchive(bytes, ZipArchiveMode.Create)) {
				using(var entry = zip.CreateEntry("content").Open()) {
					entry.Write(content);
				}
			}
			content = bytes.ToArray();
		}
		File.WriteAllBytes(Path.Combine(_folder, name), AssetBundle.Build(new TextAsset(content)));
	}

	/// <summary>
	/// Builds the list bundle from a temporary GameObject carrying a UDownloadList with the given
	/// items, then destroys that object. The file is always list.unity3d, the name Run queues.
	/// </summary>
	void ServeList(bool immediate, params UDownloadList.Item[] items)
	{
		var listObject = new GameObject("list");
		var list = listObject.AddComponent<UDownloadList>();
		list._immediate = immediate;
		list._items = new List<UDownloadList.Item>(items);
		File.WriteAllBytes(Path.Combine(_folder, "list.unity3d"), AssetBundle.Build(listObject));
		UnityEngine.Object.DestroyImmediate(listObject);
	}

	// Queues the list; the loader notes each item: its bundle's text, the extracted file's text, "cached: " that text, or "failed".
	bool Run(int frames = 600)
	{
		// The check passes a job only when its request reported no error. For failed or cancelled
		// jobs the loader notes "failed". Zipped kinds read the file at the item's cache path,
		// which must lie under the temporary cache, and are marked "cached: " when the job has no
		// request. Plain bundles give their main TextAsset decoded as UTF-8.
		UDownload.QueueList(Url("list.unity3d"), job => ++_completed, job => string.IsNullOrEmpty(UDownload._jobs[job]._www.error), (path, job) => {
			var j = UDownload._jobs[job];
			if(j._state == UDownload.State.Failed || j._state == UDownload.State.Cancelled) {
				_loaded[path] = "failed";
			} else if(j._item._bundle == Bundle.ZippedBundle || j._item._bundle == Bundle.ZippedRaw) {
				Assert.StartsWith(UDownload.GetTemporaryCachePath(), j._item._cachePath);
				_loaded[path] = (j._www == null ? "cached: " : "") + File.ReadAllText(j._item._cachePath);
			} else {
				_loaded[path] = Encoding.UTF8.GetString(((TextAsset)j._www.assetBundle.mainAsset).bytes);
			}
		}, null);
		return PlayerLoop.FramesUntil(() => { UDownload.Iterate(); return _completed > 0; }, frames);
	}

	[Fact]
	public void AListLoadsEachKindOfItemThenCallsTheCompleterOnce()
	{
		Serve("a.unity3d", Encoding.UTF8.GetBytes("A"));
		Serve("b.unity3d", Encoding.UTF8.GetBytes("B"));
		Serve("ui_c.unity3d.bytes.unity3d", Encoding.UTF8.GetBytes("C"), true);
		Serve("d.txt.bytes.unity3d", Encoding.UTF8.GetBytes("D"), true);
		ServeList(false, new UDownloadList.Item("a", 1, Bundle.CompressedBundle), new UDownloadList.Item("b", 1, Bundle.UncompressedBundle),
			new UDownloadList.Item("ui/c", 1, Bundle.ZippedBundle), new UDownloadList.Item("d.txt", 1, Bundle.ZippedRaw));

		Assert.True(Run());
		// Ten more frames after completion, so a second completer call or a late load would still
		// show in the counts below.
		PlayerLoop.FramesUntil(() => { UDownload.Iterate(); return false; }, 10);

		Assert.Equal(new Dictionary<string, string> { ["a"] = "A", ["b"] = "B", ["ui/c"] = "C", ["d.txt"] = "D" }, _loaded);
		Assert.Equal(1, _completed);
		Assert.Empty(UDownload._queue);
	}

	[Fact]
	public void ASecondRunTakesZippedItemsFromTheCacheAtTheirVersion()
	{
		Serve("a.unity3d", Encoding.UTF8.GetBytes("A"));
		Serve("c.unity3d.bytes.unity3d", Encoding.UTF8.GetBytes("C"), true);
		ServeList(true, new UDownloadList.Item("a", 1, Bundle.CompressedBundle), new UDownloadList.Item("c", 1, Bundle.ZippedBundle));
		Assert.True(Run());
		// With the served zip deleted, the cache is the only source for "c" on the next run, while
		// "a" is still served.
		File.Delete(Path.Combine(_folder, "c.unity3d.bytes.unity3d"));
		_completed = 0;

		Assert.True(Run());
		Assert.Equal("cached: C", _loaded["c"]);
		Assert.Equal("A", _loaded["a"]);

		// The new list wants "c" at version 2. The cache holds version 1 and the file is gone, so
		// the item fails.
		ServeList(true, new UDownloadList.Item("c", 2, Bundle.ZippedBundle));
		_completed = 0;
		Assert.True(Run());
		Assert.Equal("failed", _loaded["c"]);
	}

	[Fact]
	public void AFailedItemIsCountedWhileTheRestStillComplete()
	{
		foreach(var name in new[] { "b", "c", "d" }) {
			Serve(name + ".unity3d", Encoding.UTF8.GetBytes(name));
		}
		ServeList(true, new UDownloadList.Item("a", 1, Bundle.CompressedBundle), new UDownloadList.Item("b", 1, Bundle.CompressedBundle),
			new UDownloadList.Item("c", 1, Bundle.CompressedBundle), new UDownloadList.Item("d", 1, Bundle.CompressedBundle));

		Assert.True(Run());

		Assert.Equal(new Dictionary<string, string> { ["a"] = "failed", ["b"] = "b", ["c"] = "c", ["d"] = "d" }, _loaded);
		Assert.Equal(1, _completed);
	}

	[Fact]
	public void AMissingListCallsTheCompleterAndLeavesTheQueue()
	{
		// Nothing is served, so the list itself cannot load. The completer must still run, with no
		// item reported.
		Assert.True(Run());
		Assert.Empty(_loaded);
		Assert.Empty(UDownload._queue);
	}

	[Fact]
	public void CancelDropsTheQueueAndNothingMoreIsReported()
	{
		Serve("a.unity3d", Encoding.UTF8.GetBytes("A"));
		ServeList(true, new UDownloadList.Item("a", 1, Bundle.CompressedBundle));
		UDownload.QueueList(Url("list.unity3d"), job => ++_completed, null, (path, job) => _loaded[path] = "", null);
		UDownload.Iterate();

		UDownload.Cancel();

		// For 20 frames, Iterate must not return true and the completer must not run.
		Assert.False(PlayerLoop.FramesUntil(() => UDownload.Iterate() || _completed > 0, 20));
		Assert.Empty(_loaded);
		Assert.Empty(UDownload._queue);
	}

	[Fact]
	public void QueueDownloadsOneBundleForTheCompleter()
	{
		Serve("a.unity3d", Encoding.UTF8.GetBytes("A"));
		string main = null;
		UDownload.Queue(Url("a.unity3d"), job => main = Encoding.UTF8.GetString(((TextAsset)UDownload._jobs[job]._www.assetBundle.mainAsset).bytes), null, null, UDownload.DOWNLOAD_TYPE.NONE);

		Assert.True(PlayerLoop.FramesUntil(() => { UDownload.Iterate(); return main != null; }));
		Assert.Equal("A", main);
	}
}
