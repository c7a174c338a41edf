namespace ZENRIVAN.ResourceSystem.Common
{
	/// <summary>
	/// Something the resource system loads from a URL: keyed by GetKey, versioned by HashCode.
	/// </summary>
	public abstract class LoadableContent
	{
		protected LoadableContent(string downloadUrl, string hashCode)
		{
			DownloadUrl = downloadUrl;
			HashCode = hashCode;
		}

		public string DownloadUrl { get; set; }

		public string HashCode { get; set; }

		/// <summary>The expected MD5 of the loaded file, when known.</summary>
		public string MD5 { get; set; }

		public abstract string GetKey();
	}
}
