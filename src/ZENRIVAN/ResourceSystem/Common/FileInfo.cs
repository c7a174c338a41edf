namespace ZENRIVAN.ResourceSystem.Common
{
	/// <summary>
	/// A file of the cache: its path relative to the cache folder, its version (hash code) and its
	/// MD5 hash.
	/// </summary>
	public class FileInfo
	{
		public FileInfo(string path, string hashCode, string md5)
		{
			Path = path;
			HashCode = hashCode;
			MD5 = md5;
		}

		public string Path { get; private set; }

		public string HashCode { get; private set; }

		public string MD5 { get; private set; }
	}
}
