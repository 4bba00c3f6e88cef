// The asset downloader: a download list and its items served from files in a temporary folder (file:// URLs),
// the list queued and UDownload.Iterate() called every frame, twice over, then one bundle queued alone.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Bundle = UDownloadList.Bundle;

static partial class Program
{
	static void DownloadScene()
	{
		Console.WriteLine("== UDownload");
		var folder = Directory.CreateTempSubdirectory("udownload-").FullName;
		UDownload.DownloadDirectory = "/" + Path.GetFileName(folder);
		Func<string, string> url = name => new Uri(Path.Combine(folder, name)).AbsoluteUri;
		// the files as UDownload asks for them: <path>.unity3d, zipped ones <path>[.unity3d].bytes.unity3d ('/' in a path becomes '_')
		Serve(folder, "hello.unity3d", new TextAsset(Encoding.UTF8.GetBytes("a compressed bundle")));
		Serve(folder, "sound.unity3d", new TextAsset(Encoding.UTF8.GetBytes("an uncompressed bundle")));
		// The atlas bundle is built, zipped, then wrapped as a TextAsset in another bundle; the
		// readme works the same way but has raw bytes inside the zip.
		Serve(folder, "ui_atlas.unity3d.bytes.unity3d", new TextAsset(Zip(AssetBundle.Build(new TextAsset(Encoding.UTF8.GetBytes("atlas"))))));
		Serve(folder, "notes_readme.txt.bytes.unity3d", new TextAsset(Zip(Encoding.UTF8.GetBytes("a zipped raw file"))));
		var listObject = new GameObject("list");
		var list = listObject.AddComponent<UDownloadList>();
		list._immediate = true;
		// No file is served for "missing", so that item has nothing to fetch.
		list._items = new List<UDownloadList.Item> {
			new UDownloadList.Item("hello", 1, Bundle.CompressedBundle),
			new UDownloadList.Item("sound", 1, Bundle.UncompressedBundle),
			new UDownloadList.Item("ui/atlas", 3, Bundle.ZippedBundle),
			new UDownloadList.Item("notes/readme.txt", 2, Bundle.ZippedRaw),
			new UDownloadList.Item("missing", 1, Bundle.CompressedBundle)
		};
		// Serve builds the bundle from listObject first, which is why DestroyImmediate comes after
		// it.
		Serve(folder, "list.unity3d", listObject);
		UnityEngine.Object.DestroyImmediate(listObject);

		// Ends with a separator so Replace can turn full cache paths into paths relative to the
		// cache root for printing.
		var cacheRoot = UDownload.GetTemporaryCachePath() + Path.DirectorySeparatorChar;
		// A job passes when its WWW reports no error, either null or empty.
		Func<int, bool> validator = job => string.IsNullOrEmpty(UDownload._jobs[job]._www.error);
		// Prints one line per item: failed or cancelled jobs with the WWW error, zipped ones with
		// their cache file and size, and other bundles with their main asset's text.
		Action<string, int> loader = (path, job) => {
			var j = UDownload._jobs[job];
			if(j._state == UDownload.State.Failed || j._state == UDownload.State.Cancelled) {
				Console.WriteLine("  " + path + ": failed, " + j._www.error);
			} else if(j._item._bundle == Bundle.ZippedBundle || j._item._bundle == Bundle.ZippedRaw) {
				// A zipped job with no WWW is reported as read from the cache rather than
				// extracted.
				Console.WriteLine("  " + path + ": " + (j._www == null ? "from the cache " : "extracted to ") + j._item._cachePath.Replace(cacheRoot, "") + " (" + new FileInfo(j._item._cachePath).Length + " bytes)");
			} else {
				Console.WriteLine("  " + path + ": loaded '" + Encoding.UTF8.GetString(((TextAsset)j._www.assetBundle.mainAsset).bytes) + "'");
			}
		};
		// The second run uses the same folders, so it runs against the cache that the first run
		// filled.
		for(var run = 1; run <= 2; ++run) {
			Console.WriteLine("run " + run + ":");
			var completed = false;
			UDownload.QueueList(url("list.unity3d"), job => {
				var done = UDownload._jobs[job]._node._list;
				Console.WriteLine("  completer: " + done._downloadSucceeds + " done, " + done._downloadFails + " failed");
				completed = true;
			}, validator, loader, null);
			PlayerLoop.FramesUntil(() => { UDownload.Iterate(); return completed; });
		}

		var single = false;
		// A bundle queued on its own, with no loader and DOWNLOAD_TYPE.NONE; its completer prints
		// the main asset's text.
		UDownload.Queue(url("hello.unity3d"), job => {
			Console.WriteLine("single bundle: main asset '" + Encoding.UTF8.GetString(((TextAsset)UDownload._jobs[job]._www.assetBundle.mainAsset).bytes) + "'");
			single = true;
		}, validator, null, UDownload.DOWNLOAD_TYPE.NONE);
		PlayerLoop.FramesUntil(() => { UDownload.Iterate(); return single; });
		Directory.Delete(folder, true);
		Directory.Delete(cacheRoot, true);
	}

	static void Serve(string folder, string name, UnityEngine.Object mainAsset)
	{
		File.WriteAllBytes(Path.Combine(folder, name), AssetBundle.Build(mainAsset));
	}

	/// <summary>
	/// The ZipArchive is disposed before ToArray, which is when it writes the end of the archive;
	/// the MemoryStream still gives up its bytes after being closed.
	/// </summary>
	static byte[] Zip(byte[] content)
	{
		var bytes = new MemoryStream();
		using(var zip = new ZipArchive(bytes, ZipArchiveMode.Create)) {
			using(var entry = zip.CreateEntry("content").Open()) {
				entry.Write(content);
			}
		}
		return bytes.ToArray();
	}
}
