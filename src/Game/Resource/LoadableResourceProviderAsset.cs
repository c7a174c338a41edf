/*
 * A ScriptableObject asset maps string ids to resource paths, loads prefabs through the
 * application's resources service and instantiates them as TResource. OnEnable builds the
 * id-to-index map, compacts out entries with empty ids and registers the asset as the static
 * ResourceProvider<TResource>.instance. OnDestroy unregisters it only while it is still the
 * registered instance. Lookups by id go through the map and then the index-based methods, so
 * unknown ids give null or -1.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Game.Common;
using Game.Core;

namespace Game.Resource
{
	/// <summary>
	/// Each closed generic type has its own static property, so there is one provider slot per
	/// TResource.
	/// </summary>
	public static class ResourceProvider<TResource> where TResource : class, IResource
	{
		public static IResourceProvider<TResource> instance
		{
			get;
			set;
		}
	}
	
	[System.Serializable]
	public struct ResourceEntry : IComparable<ResourceEntry>
	{
		public	string	id;
		public	string	path;
		
		public void Clear()
		{
			this.id = null;
			this.path = null;
		}
		
		/// <summary>
		/// Orders by id, then by path, using invariant-culture comparison; null sorts before any
		/// string.
		/// </summary>
		public int CompareTo(ResourceEntry other)
		{
			int c = String.Compare(this.id, other.id, StringComparison.InvariantCulture);
			return (c == 0 ? String.Compare(this.path, other.path, StringComparison.InvariantCulture) : c);
		}
	}
	
	
	public class LoadableResourceProviderAsset <TResource> : LoadableResourceProviderAssetBase, IResourceProvider<TResource> where TResource : class, IResource
	{
		/// <summary>
		/// Number of valid entries after OnEnable compaction; entries at or past this index have
		/// been cleared.
		/// </summary>
		public int count
		{
			get;
			private set;
		}
		
		private Dictionary<string, int> _idToIndexMap;
		
		[UnityEngine.SerializeField]
		private ResourceEntry[]	_resources;
		[UnityEngine.SerializeField]
		private string			_autoFillFromPath;
		
		/// <summary>
		/// Получить идентификатор по индексу.
		/// </summary>
		public string GetID(int index)
		{
			return _resources[index].id;
		}

		/// <summary>
		/// Получить путь к префабу по идентификатору.
		/// </summary>
		public string GetPrefabPath(string id)
		{
			int index;
			if (!_idToIndexMap.TryGetValue(id, out index))
			{
				return null;
			}

			return _resources[index].path;
		}

		/// <summary>
		/// Получить индекс по идентификатору.
		/// </summary>
		public int GetIndex(string id)
		{
			int	index;
			if (!_idToIndexMap.TryGetValue(id, out index))
			{
				return -1;
			}
			
			return index;
		}

		/// <summary>
		/// Получить префаб по индексу.
		/// </summary>
		public virtual UnityEngine.Object GetPrefabObject(int index)
		{
			// Indices at or past count point into the cleared tail and yield null.
			if (index >= this.count)
			{
				return null;
			}

			return ApplicationContext.ResourcesService.Load(_resources[index].path);
		}
		
		/// <summary>
		/// Получить префаб по идентификатору.
		/// </summary>
		public UnityEngine.Object GetPrefabObject(string id)
		{
			int	index;
			if (!_idToIndexMap.TryGetValue(id, out index))
			{
				return null;
			}

			return this.GetPrefabObject(index);
		}
		
		public TResource Make(string id)
		{
			int	index;
			if (this._idToIndexMap.TryGetValue(id, out index))
			{
				return this.Make(index);
			}
			
			return null;
		}
		
		public TResource Make(int index)
		{
			UnityEngine.Object prefabObject = this.GetPrefabObject(index);
			return (prefabObject != null ? this.Make(prefabObject) : null);
		}
		
		/// <summary>
		/// Создать экземпляр ресурса по идентификатору.
		/// </summary>
		public virtual ResourceHolder MakeAsync(string id, Action<ResourceHolder, TResource> finishDelegate, UnityEngine.GameObject referrer)
		{
			int	index;
			// For an unknown id, the callback receives nulls synchronously and no holder is
			// returned.
			if (!_idToIndexMap.TryGetValue(id, out index) || index >= this.count)
			{
				if (finishDelegate != null)
				{
					finishDelegate(null, null);
				}
				return null;
			}

			ResourceHolder holder = ApplicationContext.ResourcesService.LoadAsync(_resources[index].path, null, referrer);
			// Runs when loading finishes. A null asset reports nulls; otherwise the asset is
			// instantiated as a GameObject and TResource is looked up through FindIface.
			holder.OnLoaded += (ResourceHolder holder1, UnityEngine.Object go) =>
			{
				if (go == null)
				{
					finishDelegate(null, null);
				}
				else
				{
					TResource concretInstance = (UnityEngine.Object.Instantiate(go) as GameObject).GetComponent<TResource>();
					finishDelegate(holder1, Common.Iface.FindIface<TResource>(concretInstance));
				}
			};

			return holder;
		}
		
		/// <summary>
		/// Создать экземпляр ресурса из префаба.
		/// </summary>
		public virtual TResource Make(UnityEngine.Object prefabObject)
		{
			if (prefabObject == null)
			{
				return null;
			}
			
			// Instantiates the prefab as a GameObject and finds the TResource interface on it.
			return Common.Iface.FindIface<TResource>(UnityEngine.Object.Instantiate(prefabObject) as GameObject);
		}
		
		protected virtual void OnEnable()
		{	
			int	numItems = _resources != null ? _resources.Length : 0;
			_idToIndexMap = new Dictionary<string, int>(numItems);
			// An entry with a null or empty id is overwritten by the last unchecked entry, and
			// that slot is cleared without advancing i, so the moved entry is checked next. For
			// example, ids [a, '', b] become [a, b, cleared] with count 2. For a duplicate id, the
			// first index is kept.
			for (int i = 0; i < numItems;)
			{
				string	id = _resources[i].id;
				if (!String.IsNullOrEmpty(id))
				{
					if (!_idToIndexMap.ContainsKey(id))
					{
						_idToIndexMap.Add(id, i);
					}
					
					i++;
				}
				else
				{
					// Удались с идентификатором null или пустым
					_resources[i] = _resources[--numItems];
					_resources[numItems].Clear();
				}
			}
			
			// Объем хранимых объектов фиксируется
			this.count = numItems;
			
			// The most recently enabled asset of a type replaces any earlier registration.
			ResourceProvider<TResource>.instance = this;
		}
		
		protected virtual void OnDestroy()
		{
			_idToIndexMap	= null;
			
			// This check keeps the destruction of an older asset from clearing a newer
			// registration.
			if (object.ReferenceEquals(ResourceProvider<TResource>.instance, this))
			{
				ResourceProvider<TResource>.instance = null;
			}
		}
	}
	
	public abstract class LoadableResourceProviderAssetBase : ScriptableObject
	{
		protected LoadableResourceProviderAssetBase()
		{
		}
	}
}
