using ZENRIVAN.ResourceSystem.Infrastructure;
using UnityEngine;

namespace ZENRIVAN.ResourceSystem.Common
{
	/// <summary>Files kept on disk by path and version.</summary>
	public interface IFileCache
	{
		void Initialize(bool checkHashes = true);

		string GetCacheFolder();

		bool Contains(FileInfo fileInfo);

		/// <summary>Moves the file at sourcePath into the cache as the given version.</summary>
		void Add(string sourcePath, FileInfo fileInfo);

		void LoadData(FileInfo fileInfo, OnProgress onProgress, OnResponse<byte[]> onResponse);

		void LoadBundle(FileInfo fileInfo, OnProgress onProgress, OnResponse<AssetBundle> onResponse);

		/// <summary>The cached version of the file's path, or null.</summary>
		FileInfo GetCachedVersion(FileInfo fileInfo);
	}
}
