using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace ZENRIVAN.Common.Utils
{
	/// <summary>An entry of a zip archive's central directory.</summary>
	public class ZipEntry
	{
		public ZipEntry(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }

		/// <summary>Folders are the entries whose name ends with a slash.</summary>
		public bool IsFile
		{
			get { return !Name.EndsWith("/"); }
		}
	}

	/// <summary>Reads the list of entries of a zip archive (e.g. the app's package) without unpacking it.</summary>
	public class ZipHeaderReader
	{
		public ZipHeaderReader(string archivePath)
		{
			Entries = new List<ZipEntry>();
			using (ZipArchive archive = ZipFile.OpenRead(archivePath))
			{
				foreach (ZipArchiveEntry entry in archive.Entries)
					Entries.Add(new ZipEntry(entry.FullName));
			}
		}

		public List<ZipEntry> Entries { get; private set; }
	}
}
