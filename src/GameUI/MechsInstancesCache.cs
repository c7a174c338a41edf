/*
 * Pools mech instances per MechFullInfo so screens reuse built mechs instead of creating new ones.
 * A lazily created singleton component maps an "id|type id" key to a CacheEntry, and each entry
 * holds a list of instances flagged used or free. Get calls reuse the first free instance,
 * reactivating its GameObject, or create a new one; Dispose calls mark an instance free and detach
 * it; Destroy calls destroy GameObjects and drop entries.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Common;
using Scripts.Utils;
using System;
using Game.Resource;
using Game.Core;

namespace GameUI {
	public class MechsInstancesCache : MonoBehaviour {
		private static MechsInstancesCache _instance = null;
		/// <summary>
		/// Creates a new GameObject with this component whenever none exists, including after the
		/// previous one was destroyed, since OnDestroy clears _instance.
		/// </summary>
		public static MechsInstancesCache instance {
			get 
			{
				if (_instance == null) 
				{
					GameObject go = new GameObject();
					_instance = go.AddComponent<MechsInstancesCache>();
				}
				
				return _instance;
			}
		}

		private class CacheEntry {
			public MechFullInfo mechInfo;
			private List<InstanceUseInfo> mechInstances = new List<InstanceUseInfo>();
			private class InstanceUseInfo {
				public IHasRoot mechInstance;
				public bool used = true;
			}
			
			/// <summary>
			/// Synchronous variant: reuses a free instance or builds one with CreateMech; unlike
			/// the callback variant it does not move a new mech out of view.
			/// </summary>
			public IHasRoot GetMechInstance() {
				foreach (InstanceUseInfo usedInfo in mechInstances) {
					if (!usedInfo.used) {
						usedInfo.used = true;
						IHasGameobject hasGameobject = Iface.FindIface<IHasGameobject>(usedInfo.mechInstance);
						hasGameobject.Gameobject.SetActive(true);
						return usedInfo.mechInstance;
					}
				}
				
				IHasRoot hasRootInstance = mechInfo.CreateMech() as IHasRoot;
				InstanceUseInfo newInstanceInfo = new InstanceUseInfo() {
					used = true, 
					mechInstance = hasRootInstance
				};
				mechInstances.Add(newInstanceInfo);
				return newInstanceInfo.mechInstance;
			}

			/// <summary>
			/// Calls onFinished before returning and always returns null. A newly built mech is
			/// parked at y = 10000 with no parent until the caller places it.
			/// </summary>
			public MechResourceHolder GetMechInstance(Action<IHasRoot> onFinished) {
				foreach (InstanceUseInfo usedInfo in mechInstances) {
					if (!usedInfo.used) {
						usedInfo.used = true;
						IHasGameobject hasGameobject = Iface.FindIface<IHasGameobject>(usedInfo.mechInstance);
						hasGameobject.Gameobject.SetActive(true);
						onFinished.SafeInvoke(usedInfo.mechInstance);
						return null;
					}
				}
				
				IResource res = mechInfo.CreateMech();
				IHasRoot hasRootInstance = Iface.FindIface<IHasRoot>(res);
				hasRootInstance.root.position = new Vector3(0, 10000, 0);
				hasRootInstance.root.parent = null;
				InstanceUseInfo newInstanceInfo = new InstanceUseInfo() {
					used = true, 
					mechInstance = hasRootInstance
				};
				mechInstances.Add(newInstanceInfo);
				onFinished.SafeInvoke(newInstanceInfo.mechInstance);
				return null;
			}
			
			/// <summary>
			/// Marks every instance free and detaches it from its parent without deactivating or
			/// moving it.
			/// </summary>
			public void DisposeAllMechInstances() {
				foreach (InstanceUseInfo usedInfo in mechInstances) {
					usedInfo.used = false;
					usedInfo.mechInstance.root.parent = null;
				}
			}
			
			/// <summary>
			/// With destroyActive false, instances still in use are skipped, but the list is
			/// cleared anyway, so the entry stops tracking them without destroying them.
			/// </summary>
			public void DestroyAllInstances(bool destroyActive) {
				foreach (InstanceUseInfo usedInfo in mechInstances) {
					if (usedInfo.used && !destroyActive) continue;
					IHasGameobject hasGameobject = Iface.FindIface<IHasGameobject>(usedInfo.mechInstance);
					if (hasGameobject != null) {
						Destroy(hasGameobject.Gameobject);
					}
				}
				mechInstances.Clear();
			}

			/// <summary>
			/// Matches by reference; returns false for null or for an instance this entry did not
			/// create, letting the outer method try the next entry.
			/// </summary>
			public bool DisposeMechInstance(IHasRoot mechInstance) {
				if (mechInstance == null) {
					return false;
				}
				foreach (InstanceUseInfo usedInfo in mechInstances) {
					if (usedInfo.mechInstance != mechInstance) continue;
					usedInfo.used = false;
					IHasGameobject hasGameobject = Iface.FindIface<IHasGameobject>(usedInfo.mechInstance);
					hasGameobject.Gameobject.SetActive(hasGameobject.Gameobject.activeInHierarchy);
					usedInfo.mechInstance.root.parent = null;
					return true;
				}
				return false;
			}
		}
		
		private Dictionary<string, CacheEntry> _mechInstances	= new Dictionary<string, CacheEntry>();

		private string GetMechInfoString(MechFullInfo mechInfo) {
			// The separator keeps Id "12" with TypeId "3" apart from Id "1" with TypeId "23"; type ids
			// hold no '|'.
			return mechInfo.Id + "|" + mechInfo.TypeId;
		}

		/// <summary>
		/// A null mechInfo still calls onFinished, with null. An unseen key creates an empty entry
		/// that then builds the first instance.
		/// </summary>
		public MechResourceHolder GetMechInstance(MechFullInfo mechInfo, Action<IHasRoot> onFinished) {
			if (mechInfo == null) {
				onFinished.SafeInvoke(null);
				return null;
			}
			CacheEntry mechEntry = null;
			string idStr = GetMechInfoString(mechInfo);
			if (!_mechInstances.TryGetValue(idStr, out mechEntry)) {
				mechEntry = new CacheEntry() {mechInfo = mechInfo};
				_mechInstances.Add(idStr, mechEntry);
			}
			return mechEntry.GetMechInstance(onFinished);
		}

		public IHasRoot GetMechInstance(MechFullInfo mechInfo) {
			if (mechInfo == null) {
				return null;
			}
			CacheEntry mechEntry = null;
			string idStr = GetMechInfoString(mechInfo);
			if (!_mechInstances.TryGetValue(idStr, out mechEntry)) {
				mechEntry = new CacheEntry() {mechInfo = mechInfo};
				_mechInstances.Add(idStr, mechEntry);
			}
			return mechEntry.GetMechInstance();
		}

		/// <summary>
		/// Stops at the first entry that owns the instance and parks it at y = 10000; an unknown or
		/// null instance is ignored.
		/// </summary>
		public void DisposeMechInstance(IHasRoot mechInstance) {
			foreach (KeyValuePair<string, CacheEntry> pair in _mechInstances) {
				if (pair.Value.DisposeMechInstance(mechInstance)) {
					mechInstance.root.position = new Vector3(0, 10000, 0);
					mechInstance.root.parent = null;
					return;
				}
			}
		}

		public void DestroyCache(MechFullInfo mechInfo) {
			if (mechInfo == null) {
				return;
			}
			CacheEntry mechEntry = null;
			string idStr = GetMechInfoString(mechInfo);
			if (_mechInstances.TryGetValue(idStr, out mechEntry)) {
				mechEntry.DestroyAllInstances(true);
				_mechInstances.Remove(idStr);
			}
		}

		/// <summary>
		/// mechId must be the cache key (mech id, '|', type id), not the bare mech id.
		/// </summary>
		public void DestroyCache(string mechId) {
			CacheEntry mechEntry = null;
			if (_mechInstances.TryGetValue(mechId, out mechEntry)) {
				mechEntry.DestroyAllInstances(true);
				_mechInstances.Remove(mechId);
			}
		}

		public void DisposeAllCache() {
			foreach(KeyValuePair<string, CacheEntry> entry in _mechInstances) {
				entry.Value.DisposeAllMechInstances();
			}
		}

		/// <summary>
		/// Entries are removed even when destroyActive is false and in-use instances are left
		/// alive.
		/// </summary>
		public void DestroyAllCache(bool destroyActive) {
			foreach(KeyValuePair<string, CacheEntry> entry in _mechInstances) {
				entry.Value.DestroyAllInstances(destroyActive);
			}
			_mechInstances.Clear();
		}

		/// <summary>
		/// Clearing _instance lets the next access to instance create a fresh cache object.
		/// </summary>
		void OnDestroy( ){
			_mechInstances.Clear();
			_mechInstances = null;
			_instance = null;
		}
	}
}
