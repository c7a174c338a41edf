namespace ZENRIVAN.ResourceSystem.Common
{
	/// <summary>
	/// How a resource load uses the loaded objects kept in memory and the file cache.
	/// </summary>
	public enum LoadMode
	{
		/// <summary>The object in memory, else the cached copy of the asked version, else a download.</summary>
		Default,
		/// <summary>The object in memory or the cached copy of the asked version only; an error when there is none.</summary>
		Local,
		/// <summary>Always a download (kept in the cache).</summary>
		Remote,
		/// <summary>As Default, but the loaded object is not kept in memory.</summary>
		NoCached,
		/// <summary>Whatever answers first: the object in memory, the cached copy of any version, else a download.</summary>
		Concurrent
	}
}
