/*
 * Keeps loaded assets in a key-to-object map and tracks which referrers hold each one, so assets
 * are shared and dropped once unreferenced. LoadAsset answers from memory when the load mode
 * allows. Otherwise it queues a request whose wrapped callback stores the result and records the
 * reference. LoadAssets fans out over LoadAsset and joins their callbacks. Unload and UnloadUnused
 * remove references and the assets left without any. Scene loads use the same queue and remember
 * only the last additive scene. All three maps change under one lock.
 */
using System;
using System.Collections.Generic;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Infrastructure;
using UnityEngine.SceneManagement;

namespace ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider
{
	/// <summary>
	/// Loads the build's assets and scenes by key and keeps each loaded asset in memory while a
	/// reference to it remains.
	/// </summary>
	public class AssetsProviderWithMemoryCache : ResourceProvider
	{
		/// <summary>
		/// Loaded assets by key; a key is present only while its asset is cached.
		/// </summary>
		private readonly Dictionary<string, object> _assets = new Dictionary<string, object>();
		/// <summary>
		/// For each asset key, the ReferenceInfo objects holding it; an empty or missing set lets
		/// the asset be dropped.
		/// </summary>
		private readonly Dictionary<string, HashSet<ReferenceInfo>> _references = new Dictionary<string, HashSet<ReferenceInfo>>();
		/// <summary>
		/// One ReferenceInfo per referrer, reused so that a referrer counts once in each reference
		/// set.
		/// </summary>
		private readonly Dictionary<IReferrer, ReferenceInfo> _referrerReferences = new Dictionary<IReferrer, ReferenceInfo>();
		private readonly object _lock = new object();
		/// <summary>
		/// Key of the scene last loaded additively, or null after a single-mode load or an unload.
		/// </summary>
		private string _additiveScene;

		public virtual LoadAssetRequest<TAssetType> LoadAsset<TAssetType>(
			string assetKey,
			IReferrer referrer,
			OnResponse<TAssetType> onResponse,
			OnProgress onProgress = null,
			RequestPriority priority = RequestPriority.Critical,
			ReferenceInfo forceReferenceInfo = null,
			LoadMode loadMode = LoadMode.Default) where TAssetType : class
		{
			// forceReferenceInfo overrides the referrer's own; a null referrer gives null, and the
			// asset is then held by no one.
			var referenceInfo = forceReferenceInfo ?? GetReferenceInfo(referrer);
			// Remote and NoCached skip memory. Any other mode returns a cached asset of the right
			// type at once and records the reference.
			if (loadMode != LoadMode.Remote && loadMode != LoadMode.NoCached)
			{
				var inMemory = GetFromMemory<TAssetType>(assetKey, referenceInfo);
				if (inMemory != null)
				{
					// A request completed here is never queued, and its callback is the caller's
					// own, not onLoaded.
					var done = new LoadAssetRequest<TAssetType>(assetKey, referenceInfo, onResponse, onProgress, priority, loadMode);
					done.Complete(inMemory);
					return done;
				}
			}
			OnResponse<TAssetType> onLoaded = delegate(ObjectResponse<TAssetType> response)
			{
				// NoCached results reach the caller but are never stored, and a failed or null
				// result stores nothing. A stored result replaces any earlier asset under the key.
				if (response.Success && response.Object != null && loadMode != LoadMode.NoCached)
				{
					lock (_lock)
					{
						_assets[assetKey] = response.Object;
						AddReference(assetKey, referenceInfo);
					}
				}
				if (onResponse != null)
				{
					onResponse(response);
				}
			};
			return Enqueue(new LoadAssetRequest<TAssetType>(assetKey, referenceInfo, onLoaded, onProgress, priority, loadMode));
		}

		/// <summary>Loads every key; onResponse is called once, when all have ended, with the first error.</summary>
		public virtual List<LoadAssetRequest<TAssetType>> LoadAssets<TAssetType>(List<string> assetKeys, IReferrer referrer,
			OnResponse onResponse,
			OnProgress onProgress = null,
			RequestPriority priority = RequestPriority.Critical,
			ReferenceInfo forceReferenceInfo = null, LoadMode loadMode = LoadMode.Default) where TAssetType : class
		{
			var requests = new List<LoadAssetRequest<TAssetType>>(assetKeys.Count);
			// left counts pending keys. With keys a, b and c, onResponse runs on the third
			// response, and if only b failed, b's error is passed.
			var left = assetKeys.Count;
			Exception firstError = null;
			// An empty key list reports success at once.
			if (left == 0)
			{
				onResponse.Call();
				return requests;
			}
			foreach (var assetKey in assetKeys)
			{
				requests.Add(LoadAsset<TAssetType>(assetKey, referrer, delegate(ObjectResponse<TAssetType> response)
				{
					bool last;
					lock (_lock)
					{
						// firstError and left are shared by all the callbacks, so they change
						// under the lock; onResponse itself runs outside it.
						if (response.HasErrors && firstError == null)
						{
							firstError = response.Error;
						}
						last = --left == 0;
					}
					if (!last)
					{
						return;
					}
					if (firstError != null)
					{
						onResponse.Call(firstError);
					}
					else
					{
						onResponse.Call();
					}
				}, onProgress, priority, forceReferenceInfo, loadMode));
			}
			return requests;
		}

		public virtual bool IsInMemory(string assetKey)
		{
			lock (_lock)
			{
				return _assets.ContainsKey(assetKey);
			}
		}

		/// <summary>The asset in memory (now also referred to by the referrer), or null.</summary>
		public virtual TAssetType GetAsset<TAssetType>(string assetKey, IReferrer referrer) where TAssetType : class
		{
			return GetFromMemory<TAssetType>(assetKey, GetReferenceInfo(referrer));
		}

		public virtual LoadSceneRequest LoadScene(string sceneKey, IReferrer referrer,
			OnResponse onResponse,
			OnProgress onProgress = null, LoadSceneMode loadSceneMode = LoadSceneMode.Single,
			RequestPriority priority = RequestPriority.Critical, LoadMode loadMode = LoadMode.Default)
		{
			// _additiveScene changes only on success. Additive records the key, and Single clears
			// it because a single load replaces the loaded scenes.
			OnResponse onLoaded = delegate(SimpleResponse response)
			{
				if (response.Success)
				{
					_additiveScene = loadSceneMode == LoadSceneMode.Additive ? sceneKey : null;
				}
				if (onResponse != null)
				{
					onResponse(response);
				}
			};
			return Enqueue(new LoadSceneRequest(sceneKey, referrer, loadSceneMode, onLoaded, onProgress, priority, loadMode));
		}

		/// <summary>Unloads the scene last loaded on top of others; a scene loaded alone stays.</summary>
		public virtual void UnloadCurrentScene()
		{
			if (_additiveScene == null)
			{
				return;
			}
			// The unload is not awaited; the field is cleared at once.
			SceneManager.UnloadSceneAsync(_additiveScene);
			_additiveScene = null;
		}

		/// <summary>Drops the reference from the assets; an asset nothing refers to leaves memory.</summary>
		public virtual void Unload(List<string> assetKeys, ReferenceInfo referenceInfo)
		{
			lock (_lock)
			{
				foreach (var assetKey in assetKeys)
				{
					// A key with no reference set is left alone here even if it is in _assets;
					// UnloadUnused removes such keys.
					HashSet<ReferenceInfo> references;
					if (_references.TryGetValue(assetKey, out references))
					{
						// Removing a reference the set lacks changes nothing; the asset still goes
						// once the set is empty.
						references.Remove(referenceInfo);
						if (references.Count == 0)
						{
							_references.Remove(assetKey);
							_assets.Remove(assetKey);
						}
					}
				}
			}
		}

		/// <summary>Drops from memory every asset nothing refers to.</summary>
		public virtual void UnloadUnused()
		{
			lock (_lock)
			{
				// Keys are collected first because the dictionary cannot change while its keys are
				// enumerated.
				var unused = new List<string>();
				foreach (var assetKey in _assets.Keys)
				{
					HashSet<ReferenceInfo> references;
					// Assets loaded with a null referrer have no reference set, so they are
					// dropped here.
					if (!_references.TryGetValue(assetKey, out references) || references.Count == 0)
					{
						unused.Add(assetKey);
					}
				}
				foreach (var assetKey in unused)
				{
					_assets.Remove(assetKey);
					_references.Remove(assetKey);
				}
			}
		}

		private TAssetType GetFromMemory<TAssetType>(string assetKey, ReferenceInfo referenceInfo) where TAssetType : class
		{
			lock (_lock)
			{
				object asset;
				// A cached object of another type counts as a miss, so LoadAsset loads the key
				// again and the new result replaces it.
				if (!_assets.TryGetValue(assetKey, out asset) || !(asset is TAssetType))
				{
					return null;
				}
				AddReference(assetKey, referenceInfo);
				return (TAssetType)asset;
			}
		}

		private ReferenceInfo GetReferenceInfo(IReferrer referrer)
		{
			// A null referrer gets no ReferenceInfo and no entry, so its loads add no reference.
			if (referrer == null)
			{
				return null;
			}
			lock (_lock)
			{
				ReferenceInfo referenceInfo;
				if (!_referrerReferences.TryGetValue(referrer, out referenceInfo))
				{
					referenceInfo = new ReferenceInfo(referrer);
					_referrerReferences.Add(referrer, referenceInfo);
				}
				return referenceInfo;
			}
		}

		/// <summary>
		/// Callers already hold _lock; this helper does not lock itself. A null referenceInfo
		/// records nothing.
		/// </summary>
		private void AddReference(string assetKey, ReferenceInfo referenceInfo)
		{
			if (referenceInfo == null)
			{
				return;
			}
			HashSet<ReferenceInfo> references;
			if (!_references.TryGetValue(assetKey, out references))
			{
				references = new HashSet<ReferenceInfo>();
				_references.Add(assetKey, references);
			}
			references.Add(referenceInfo);
		}
	}
}
