/*
 * Keeps a folder of downloaded files and an in-memory index from logical path to the version found
 * on disk. Each file is stored under its path with its hash code appended to the name. The
 * constructor decides whether the folder is writable; Initialize must then run once to build the
 * index, either by scanning the folder or, for an Android streaming assets folder, by listing the
 * APK's zip entries. Add moves a file in, removes any older version and has the converter
 * controller encode it. LoadData and LoadBundle decode the file for the duration of a main-thread
 * WWW read and hand back bytes or an AssetBundle.
 */
using ZENRIVAN.Common.Responses;
using ZENRIVAN.Common.Unity;
using ZENRIVAN.Common.Utils;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Infrastructure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using FileInfo = ZENRIVAN.ResourceSystem.Common.FileInfo;
namespace ZENRIVAN.ResourceSystem.DefaultImplementations
{
	public class FileCache : IFileCache
	{
		public enum FileCacheMode
		{
			ReadOnly,
			ReadWrite,
			Automatic
		}
		/// <summary>
		/// Separator between logical path and hash in cache file names. For example, path
		/// "textures/a.png" with hash "abc" is stored as "textures/a.png_hashCode=abc" under
		/// CacheFolder.
		/// </summary>
		private static readonly string HashCodeDelimiter = string.Format("_{0}=", "hashCode");
		private readonly DirectoryInfo _cacheDirectory;
		private readonly ThreadPriority _threadPriority;
		/// <summary>
		/// Keyed by logical path and holds one version per path; GetCachePath of an entry gives the
		/// file that backs it.
		/// </summary>
		private readonly Dictionary<string, FileInfo> _cachedFiles;
		private readonly string _streamingAssetsPath;
		private readonly bool _isStreamingAssetsFolder;
		public string CacheFolder
		{
			get;
			private set;
		}
		public FileCacheConverterController ConverterController
		{
			get;
			private set;
		}
		public FileCache.FileCacheMode CacheMode
		{
			get;
			private set;
		}
		public FileCache(string cacheFolder, ThreadPriority threadPriority = ThreadPriority.Normal, FileCache.FileCacheMode cacheMode = FileCache.FileCacheMode.Automatic)
		{
			this._cacheDirectory = new DirectoryInfo(cacheFolder);
			this._cachedFiles = new Dictionary<string, FileInfo>();
			this._threadPriority = threadPriority;
			this._streamingAssetsPath = Application.streamingAssetsPath;
			// Slashes are unified and case is ignored, so a cache folder inside streaming assets
			// is recognised however its path is written.
			this._isStreamingAssetsFolder = cacheFolder.Replace("/", "\\").ToLower().StartsWith(this._streamingAssetsPath.Replace("/", "\\").ToLower());
			this.ConverterController = new FileCacheConverterController();
			// On Android the streaming assets path is a jar URL inside the APK, so the string is
			// kept as given rather than resolved through DirectoryInfo.
			if (Application.platform == RuntimePlatform.Android && this._isStreamingAssetsFolder)
			{
				this.CacheFolder = cacheFolder + Path.DirectorySeparatorChar;
			}
			else
			{
				this.CacheFolder = this._cacheDirectory.FullName + Path.DirectorySeparatorChar;
			}
			this.CacheMode = cacheMode;
			// Automatic is settled by a write probe: success makes it ReadWrite and failure makes
			// it ReadOnly. A requested ReadWrite that fails throws instead. A requested ReadOnly
			// skips the probe.
			if (cacheMode == FileCache.FileCacheMode.Automatic || cacheMode == FileCache.FileCacheMode.ReadWrite)
			{
				try
				{
					if (!this._cacheDirectory.Exists)
					{
						this._cacheDirectory.Create();
					}
					string testFilePath = Path.Combine(this.CacheFolder, "tst.txt");
					File.Create(testFilePath).Close();
					File.Delete(testFilePath);
					this.CacheMode = FileCache.FileCacheMode.ReadWrite;
				}
				catch
				{
					if (this.CacheMode == FileCache.FileCacheMode.ReadWrite)
					{
						throw new Exception(string.Format("File cache directory: '{0}' in ReadOnly mode", this.CacheFolder));
					}
					this.CacheMode = FileCache.FileCacheMode.ReadOnly;
				}
			}
		}
		public virtual void Initialize(bool checkHashes = true)
		{
			// Files in a streaming assets folder are never hash-checked, whatever the caller
			// passes.
			checkHashes &= !this._isStreamingAssetsFolder;
			if (Application.platform == RuntimePlatform.Android && this._isStreamingAssetsFolder)
			{
				this.InitializeAndroidStreamingAssetsCacheFolder();
			}
			else
			{
				this.InitializeCacheFolder(checkHashes);
			}
		}
		public virtual string GetCacheFolder()
		{
			return this._cacheDirectory.FullName;
		}
		public virtual bool Contains(FileInfo fileInfo)
		{
			FileInfo cachedFileInfo;
			if (!this._cachedFiles.TryGetValue(fileInfo.Path, out cachedFileInfo))
			{
				return false;
			}
			// A request with no hash code matches whatever version is cached for the path.
			return string.IsNullOrEmpty(fileInfo.HashCode) || cachedFileInfo.HashCode == fileInfo.HashCode;
		}
		public virtual void Add(string sourcePath, FileInfo fileInfo)
		{
			if (this.CacheMode == FileCache.FileCacheMode.ReadOnly)
			{
				throw new Exception(string.Format("File cache '{0}' in ReadOnly mode", this.CacheFolder));
			}
			if (this.Contains(fileInfo))
			{
				return;
			}
			// This is the case of the same path with a different hash: the old version's file is
			// deleted before the new one is moved in.
			if (this._cachedFiles.ContainsKey(fileInfo.Path))
			{
				FileInfo cachedFileInfo = this._cachedFiles[fileInfo.Path];
				string oldCachePath = this.GetCachePath(cachedFileInfo);
				File.Delete(oldCachePath);
			}
			string newCachePath = this.GetCachePath(fileInfo);
			// When the source already sits at its cache path, nothing is moved; it is indexed all
			// the same.
			if (sourcePath != newCachePath)
			{
				string directoryName = Path.GetDirectoryName(newCachePath);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
				// File.Move throws when the target exists, so a stale file already at the new path
				// is removed first.
				File.Delete(newCachePath);
				File.Move(sourcePath, newCachePath);
			}
			this._cachedFiles[fileInfo.Path] = fileInfo;
			// Conversion happens after the move, so a file whose path matches a bound converter
			// sits encoded in the cache. Load and CheckMD5 decode it only temporarily.
			this.ConverterController.ConvertFile(fileInfo, newCachePath);
		}
		public virtual void LoadData(FileInfo fileInfo, OnProgress onProgress, OnResponse<byte[]> onResponse)
		{
			this.Load(fileInfo, onProgress, delegate(ObjectResponse<WWW> response)
			{
				if (response.HasErrors)
				{
					onResponse.Call(response.Error);
					return;
				}
				// Both loaders read from the WWW inside the callback, because LoadDataCoroutine
				// disposes it as soon as the callback returns.
				WWW www = response.Object;
				onResponse.Call(www.bytes);
			});
		}
		public virtual void LoadBundle(FileInfo fileInfo, OnProgress onProgress, OnResponse<AssetBundle> onResponse)
		{
			this.Load(fileInfo, onProgress, delegate(ObjectResponse<WWW> response)
			{
				if (response.HasErrors)
				{
					onResponse.Call(response.Error);
					return;
				}
				WWW www = response.Object;
				onResponse.Call(www.assetBundle);
			});
		}
		public virtual FileInfo GetCachedVersion(FileInfo fileInfo)
		{
			FileInfo result;
			if (!this._cachedFiles.TryGetValue(fileInfo.Path, out result))
			{
				return null;
			}
			return result;
		}
		private void InitializeCacheFolder(bool checkHashes = true)
		{
			System.IO.FileInfo[] files = this._cacheDirectory.GetFiles("*", SearchOption.AllDirectories);
			for (int i = files.Length, j = 0; j < i; j++)
			{
				System.IO.FileInfo fileInfo = files[j];
				// Unity .meta files are skipped. Files whose names lack the hash delimiter are
				// dropped later by GetFileInfo.
				if (!(fileInfo.Extension == ".meta"))
				{
					string fullName = fileInfo.FullName;
					this.AddFileToCacheIndex(fullName, checkHashes);
				}
			}
		}
		private void InitializeAndroidStreamingAssetsCacheFolder()
		{
			try
			{
				string relativeCacheFolder = this.CacheFolder.Replace(this._streamingAssetsPath + Path.DirectorySeparatorChar, string.Empty);
				string streamingAssetsFolderName = this._streamingAssetsPath.Substring(this._streamingAssetsPath.LastIndexOf("/") + 1);
				if (!streamingAssetsFolderName.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					streamingAssetsFolderName += Path.DirectorySeparatorChar;
				}
				string apkPath = this._streamingAssetsPath.Substring(0, this._streamingAssetsPath.LastIndexOf("/") - 1);
				apkPath = apkPath.Replace("jar:file:/", string.Empty);
				string entryPrefix = Path.Combine(streamingAssetsFolderName, relativeCacheFolder);
				if (!entryPrefix.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					entryPrefix += Path.DirectorySeparatorChar;
				}
				// On Android the folder is listed from the APK's zip entries rather than from
				// disk. Matching entries are indexed under CacheFolder without a hash check.
				ZipHeaderReader zipHeaderReader = new ZipHeaderReader(apkPath);
				List<ZipEntry> entries = zipHeaderReader.Entries;
				for (int i = entries.Count, j = 0; j < i; j++)
				{
					ZipEntry zipEntry = entries[j];
					if (zipEntry.IsFile)
					{
						string name = zipEntry.Name;
						if (name.StartsWith(entryPrefix))
						{
							string filePath = Path.Combine(this.CacheFolder, name.Replace(entryPrefix, string.Empty));
							this.AddFileToCacheIndex(filePath, false);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("File chache initialization from streaming assets folder failed: {0}", ex.Message));
				Debug.LogException(ex);
			}
		}
		private void AddFileToCacheIndex(string filePath, bool checkHashes)
		{
			try
			{
				// Exceptions are logged instead of propagated, so one bad file does not stop
				// initialization. A second file with an already indexed path makes Dictionary.Add
				// throw and is left out of the index.
				FileInfo fileInfo = this.GetFileInfo(filePath);
				if (fileInfo != null)
				{
					// A file that fails the check is deleted from disk before the throw, so it is
					// neither indexed nor kept.
					if (checkHashes && !this.CheckMD5(filePath, fileInfo))
					{
						File.Delete(filePath);
						throw new Exception(string.Format("File '{0}' has incorrect MD5-hash. File deleted.", fileInfo.Path));
					}
					this._cachedFiles.Add(fileInfo.Path, fileInfo);
				}
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}
		private void Load(FileInfo fileInfo, OnProgress onProgress, OnResponse<WWW> onResponse)
		{
			try
			{
				// A path that is not indexed throws KeyNotFoundException here and goes to the
				// catch. The not-contained message covers a path that is indexed under another
				// hash code.
				FileInfo cachedFileInfo = this._cachedFiles[fileInfo.Path];
				string cachePath = this.GetCachePath(cachedFileInfo);
				if (!this.Contains(fileInfo))
				{
					string message = string.Format("File cache doesn't contains file '{0}' with version code '{1}'", fileInfo.Path, fileInfo.HashCode);
					onResponse.Call(new Exception(message));
				}
				else
				{
					onProgress.Invoke(0f);
					FileCacheConverterController.RestoreFileOperation restoreOperation = this.ConverterController.StartRestoreFile(fileInfo, cachePath);
					// The restore operation is disposed only after the WWW finishes. The decoded
					// bytes therefore stay on disk for the whole read, and the encoded file is put
					// back afterwards.
					SingletonBehavior<CoroutineManager>.Instance.StartCoroutineInMainThread(this.LoadDataCoroutine(cachePath, onProgress, delegate(WWW www)
					{
						restoreOperation.Dispose();
						if (www == null)
						{
							string message2 = string.Format("{0} internal error while loading file '{1}'", base.GetType().Name, cachePath);
							onResponse.Call(new Exception(message2));
							return;
						}
						if (www.error != null)
						{
							onResponse.Call(new Exception(www.error));
							return;
						}
						onResponse.Call(www);
					}));
				}
			}
			catch (Exception ex)
			{
				// The caller receives the error both through onResponse and as the rethrown
				// exception.
				onResponse.Call(ex);
				throw;
			}
		}
		private IEnumerator LoadDataCoroutine(string cachePath, OnProgress onProgress, Action<WWW> onComplete)
		{
			string cachePathForWWW = this.GetCachePathForWWW(cachePath);
			// Runs on the main thread, yielding once per frame while reporting progress. The WWW
			// is disposed right after onComplete returns.
			using (WWW wwwFileRequest = new WWW(cachePathForWWW))
			{
				wwwFileRequest.threadPriority = this._threadPriority;
				while (!wwwFileRequest.isDone)
				{
					onProgress.Invoke(wwwFileRequest.progress);
					yield return null;
				}
				if (!string.IsNullOrEmpty(wwwFileRequest.error))
				{
					onProgress.Invoke(1f);
				}
				onComplete.Invoke(wwwFileRequest);
			}
		}
		private string GetCachePath(FileInfo fileInfo)
		{
			string fileName = string.Format("{0}{1}{2}", fileInfo.Path, FileCache.HashCodeDelimiter, fileInfo.HashCode);
			return Path.Combine(this.CacheFolder, fileName);
		}
		private FileInfo GetFileInfo(string path)
		{
			// Reverses GetCachePath: "<CacheFolder>textures/a.png_hashCode=abc" yields path
			// "textures/a.png" and hash "abc". A name without the delimiter returns null and is
			// not indexed.
			int delimiterIndex = path.IndexOf(FileCache.HashCodeDelimiter);
			if (delimiterIndex == -1)
			{
				return null;
			}
			string filePath = path.Substring(0, delimiterIndex);
			filePath = filePath.Replace(this.CacheFolder, string.Empty);
			string hashCode = path.Substring(delimiterIndex + FileCache.HashCodeDelimiter.Length);
			return new FileInfo(filePath, hashCode, string.Empty);
		}
		private string GetCachePathForWWW(string cachePath)
		{
			string url = cachePath.Replace('/', Path.DirectorySeparatorChar);
			url = url.Replace('\\', Path.DirectorySeparatorChar);
			if (!url.Contains("file://"))
			{
				url = string.Format("file://{0}", cachePath);
			}
			return url;
		}
		private bool CheckMD5(string filePath, FileInfo fileInfo)
		{
			bool result;
			// The file is decoded in place and hashed, then its encoded bytes are copied back from
			// the backup when the operation is disposed. A file passes only when the hash code in
			// its name equals the MD5 of its decoded bytes.
			using (FileCacheConverterController.RestoreFileOperation restoreFileOperation = this.ConverterController.StartRestoreFile(fileInfo, filePath))
			{
				if (!restoreFileOperation.Success)
				{
					result = false;
				}
				else
				{
					string fileMD5 = MD5.CalculateFileMD5(filePath);
					result = fileInfo.HashCode.Equals(fileMD5);
				}
			}
			return result;
		}
	}
}
