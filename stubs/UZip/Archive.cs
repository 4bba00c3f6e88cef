// Stand-in for the UZip plugin's Archive: reads a zip's local entries one after another from its bytes and extracts them,
// handing on to System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace UZip
{
	public class Entry
	{
		internal ZipArchiveEntry _entry;

		/// <summary>The entry's uncompressed size.</summary>
		public int Size { get { return (int)_entry.Length; } }
	}

	public class Archive
	{
		ZipArchive _zip;
		int _next;

		public Archive(byte[] bytes) { _zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read); }

		/// <summary>The next entry, or null past the last.</summary>
		public Entry ReadLocal() { return _next < _zip.Entries.Count ? new Entry { _entry = _zip.Entries[_next++] } : null; }

		public void ExtractLocal(Entry entry, Stream output)
		{
			using(var input = entry._entry.Open()) {
				input.CopyTo(output);
			}
		}
	}
}
