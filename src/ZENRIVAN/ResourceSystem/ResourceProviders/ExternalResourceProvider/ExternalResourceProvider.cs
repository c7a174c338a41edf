/*
 * Turns a LoadableContent into an object from three sources: objects already made, kept by file
 * path with their version; the file cache; and a download into that cache. LoadExternal queues a
 * request, and Process picks a source for it from the load mode. Remote skips memory and the
 * cache, and Local never downloads. Concurrent takes any version in memory or cache, and NoCached
 * keeps nothing it makes in memory. Each requested type needs a creator registered with
 * SetResourceCreator before it is loaded, or the load fails. The shared maps change under one
 * lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Infrastructure;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.Infrastructure;
using FileInfo = ZENRIVAN.ResourceSystem.Common.FileInfo;

namespace ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider
{
	/// <summary>
	/// Loads resources kept as files: from the objects already made (in memory), from the file
	/// cache, or downloaded from the content's URL into the file cache, as the load mode says; the
	/// creator set for the resource type makes the object from the file's bytes.
	/// </summary>
	public class ExternalResourceProvider : ResourceProvider
	{
		/// <summary>
		/// One creator per requested type; a later SetResourceCreator for the same type replaces
		/// the earlier one.
		/// </summary>
		private readonly Dictionary<Type, IResourceCreator> _creators = new Dictionary<Type, IResourceCreator>();
		/// <summary>
		/// Objects made so far, keyed by file path, each with the FileInfo it came from so its
		/// version can be compared; a later version of a path replaces the earlier one.
		/// </summary>
		private readonly Dictionary<string, KeyValuePair<FileInfo, object>> _loaded = new Dictionary<string, KeyValuePair<FileInfo, object>>();
		private readonly object _lock = new object();

		public ExternalResourceProvider(IFileLoader fileLoader, IFileCache fileCache, IFileCacheFileInfoProvider fileCacheFileInfoProvider)
		{
			FileLoader = fileLoader;
			FileCache = fileCache;
			FileCacheFileInfoProvider = fileCacheFileInfoProvider;
		}

		public IFileLoader FileLoader { get; private set; }

		public IFileCache FileCache { get; private set; }

		public IFileCacheFileInfoProvider FileCacheFileInfoProvider { get; private set; }

		public void SetResourceCreator<TResourceType>(IResourceCreator creator)
		{
			lock (_lock)
			{
				_creators[typeof(TResourceType)] = creator;
			}
		}

		/// <summary>True when the file cache holds the content's version (any version when it has no hash).</summary>
		public bool IsInCache(LoadableContent content)
		{
			return FileCache.Contains(FileCacheFileInfoProvider.GetFileInfo(content));
		}

		public LoadExternalRequest<TResourceType> LoadExternal<TResourceType>(LoadableContent content, OnResponse<TResourceType> onResponse,
			OnProgress onProgress = null, RequestPriority priority = RequestPriority.Normal, LoadMode loadMode = LoadMode.Default)
		{
			// A null content throws at once rather than failing through the callback.
			if (content == null)
			{
				throw new ArgumentNullException("content");
			}
			return Enqueue(new LoadExternalRequest<TResourceType>(this, content, onResponse, onProgress, priority, loadMode));
		}

		internal void Process<TResourceType>(LoadExternalRequest<TResourceType> request)
		{
			FileInfo fileInfo;
			IResourceCreator creator;
			// Failures in finding the file info or the creator fail the request instead of
			// throwing out of Process.
			try
			{
				fileInfo = FileCacheFileInfoProvider.GetFileInfo(request.Content);
				lock (_lock)
				{
					if (!_creators.TryGetValue(typeof(TResourceType), out creator))
					{
						throw new Exception(string.Format("No resource creator is set for '{0}'", typeof(TResourceType).Name));
					}
				}
			}
			catch (Exception e)
			{
				request.Fail(e);
				return;
			}

			var loadMode = request.LoadMode;
			if (loadMode != LoadMode.Remote && loadMode != LoadMode.NoCached)
			{
				object loaded;
				// Concurrent accepts any version held in memory; other modes need a matching hash,
				// or a content without one.
				if (TryGetLoaded(fileInfo, loadMode == LoadMode.Concurrent, out loaded))
				{
					request.Complete((TResourceType)loaded);
					return;
				}
			}

			FileInfo cached = null;
			// Concurrent asks the cache for whatever version it holds; other modes except Remote
			// want the exact version.
			if (loadMode == LoadMode.Concurrent)
			{
				cached = FileCache.GetCachedVersion(fileInfo);
			}
			else if (loadMode != LoadMode.Remote && FileCache.Contains(fileInfo))
			{
				cached = fileInfo;
			}

			if (cached != null)
			{
				// Only Local reports a cache read error directly. In other modes, a failed read of
				// the cached file downloads the content again when it has a URL.
				LoadFromCache(request, cached, creator, loadMode != LoadMode.Local);
			}
			else if (loadMode == LoadMode.Local)
			{
				// Local never downloads, so a cache miss is final.
				request.Fail(new Exception(string.Format("File cache doesn't contain '{0}' with version code '{1}'", fileInfo.Path, fileInfo.HashCode)));
			}
			else
			{
				Download(request, fileInfo, creator);
			}
		}

		private bool TryGetLoaded(FileInfo fileInfo, bool anyVersion, out object loaded)
		{
			lock (_lock)
			{
				KeyValuePair<FileInfo, object> entry;
				// Example: memory holds path p with hash a. A request for p with hash b misses
				// unless it is Concurrent or b is empty.
				if (_loaded.TryGetValue(fileInfo.Path, out entry)
					&& (anyVersion || string.IsNullOrEmpty(fileInfo.HashCode) || entry.Key.HashCode == fileInfo.HashCode))
				{
					loaded = entry.Value;
					return true;
				}
			}
			loaded = null;
			return false;
		}

		private void LoadFromCache<TResourceType>(LoadExternalRequest<TResourceType> request, FileInfo fileInfo, IResourceCreator creator, bool downloadOnError)
		{
			OnResponse<byte[]> onData = delegate(ObjectResponse<byte[]> response)
			{
				// A canceled request gets no answer and nothing is made.
				if (request.IsCanceled)
				{
					return;
				}
				if (response.HasErrors)
				{
					if (downloadOnError && !string.IsNullOrEmpty(request.Content.DownloadUrl))
					{
						// The retry fetches the content's requested version, not the cached one
						// that failed; Download reads it back with no further retry.
						Download(request, FileCacheFileInfoProvider.GetFileInfo(request.Content), creator);
					}
					else
					{
						request.Fail(response.Error);
					}
					return;
				}
				// The object is stored under the FileInfo actually read, so a Concurrent load
				// records the cached version's hash.
				Create(request, fileInfo, creator, response.Object);
			};
			try
			{
				FileCache.LoadData(fileInfo, request.Progress, onData);
			}
			catch (Exception)
			{
				// The cache reports its failures to onData before it throws them.
			}
		}

		private void Create<TResourceType>(LoadExternalRequest<TResourceType> request, FileInfo fileInfo, IResourceCreator creator, byte[] data)
		{
			TResourceType resource;
			try
			{
				// The creator's result is cast to the requested type; a wrong type throws and
				// fails the request like a creator error.
				resource = (TResourceType)creator.Create(data);
			}
			catch (Exception e)
			{
				request.Fail(e);
				return;
			}
			if (request.LoadMode != LoadMode.NoCached)
			{
				lock (_lock)
				{
					_loaded[fileInfo.Path] = new KeyValuePair<FileInfo, object>(fileInfo, resource);
				}
			}
			request.Complete(resource);
		}

		private void Download<TResourceType>(LoadExternalRequest<TResourceType> request, FileInfo fileInfo, IResourceCreator creator)
		{
			var url = request.Content.DownloadUrl;
			if (string.IsNullOrEmpty(url))
			{
				request.Fail(new Exception(string.Format("'{0}' with version code '{1}' is not in the file cache and has no download url", fileInfo.Path, fileInfo.HashCode)));
				return;
			}
			// Each download gets its own GUID-named temp file under the cache's downloads folder,
			// so parallel downloads do not collide.
			var tempPath = Path.Combine(FileCache.GetCacheFolder(), "downloads", Guid.NewGuid().ToString("N"));
			FileLoader.LoadFile(url, tempPath, request.Progress, delegate(SimpleResponse response)
			{
				if (response.HasErrors)
				{
					request.Fail(response.Error);
					return;
				}
				try
				{
					// The finally deletes the temp file whether Add succeeded or threw, and it
					// runs before the early return.
					FileCache.Add(tempPath, fileInfo);
				}
				catch (Exception e)
				{
					request.Fail(e);
					return;
				}
				finally
				{
					if (File.Exists(tempPath))
					{
						File.Delete(tempPath);
					}
				}
				// The object is built by reading the file back from the cache; a read error now
				// fails the request, so downloads cannot loop.
				LoadFromCache(request, fileInfo, creator, false);
			});
		}
	}

	/// <summary>Loads of external resources through the resource system's external resource provider.</summary>
	public static class ExternalResourceSystemExtensions
	{
		/// <summary>
		/// Finds the resource system's ExternalResourceProvider and loads through it.
		/// </summary>
		public static LoadExternalRequest<TResourceType> LoadExternal<TResourceType>(this ResourceSystem resourceSystem, LoadableContent content,
			OnResponse<TResourceType> onResponse, OnProgress onProgress = null, RequestPriority priority = RequestPriority.Normal,
			LoadMode loadMode = LoadMode.Default)
		{
			return resourceSystem.GetResourceProvider<ExternalResourceProvider>().LoadExternal(content, onResponse, onProgress, priority, loadMode);
		}
	}
}
