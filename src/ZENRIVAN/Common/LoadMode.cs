namespace ZENRIVAN.Common
{
	/// <summary>
	/// How a resource load uses the file cache.
	/// </summary>
	public enum LoadMode
	{
		/// <summary>The cached copy of the asked version when there is one, else a download.</summary>
		Default,
		/// <summary>The cached copy only; an error when there is none.</summary>
		Local,
		/// <summary>Always a download (kept in the cache).</summary>
		Remote,
		/// <summary>Always a download, not read from the cache.</summary>
		NoCached,
		/// <summary>Whatever answers first: the cached copy of any version, else a download.</summary>
		Concurrent
	}
}
