/*
 * Represents a piece of equipment that attaches to an actor slot and relays that binding to its
 * parts. Start points every IEquipmentComponent in the serialized list back at this object and
 * initialises hitables under the root. SetSlot records the slot index; on an actor change it also
 * passes the actor to IActorDependent components, copies the actor's layer onto the listed
 * objects, applies a Mech's skin and sets the damage controller's owner. OnDestroy calls
 * SetSlot(null, -1) to undo the binding. Mount offsets come from an optional EquipmentPorts on the
 * same object, cached in Awake.
 */
using System.Collections.Generic;
using Game.Actor;
using Game.ObjectCache;
using Game.Common;
using Game.LOD;
using Game.Diagnostics;
using Game.Damage;

namespace Game.Equipment
{
	using GameUI;
    using Core;
	using Resource;
	using UnityEngine;
    using Localization;
	
	public class Equipment : CachedObject, IEquipment, IResourceSource, ICapture3DView, IEquipmentInfo
    {
        [SerializeField]
        private string _id;
		
		[SerializeField]
		private Transform _root;
		
		[SerializeField]
		private MonoBehaviour[] _components;
		
		[SerializeField]
		private GameObject[] _objectsToAssignActorLayer;
		
		[SerializeField]
		private CaptureSetup _equipCaptureSetup;

	    private IActor _actor;

        [SerializeField]
        string _equipmentName;
        [SerializeField]
        string _equipmentDescription;
		
		[SerializeField]
		private string _skinId;
        private EquipmentPorts _ports;
		/// <summary>
		/// -1 marks an unslotted item. OnDestroy restores this value.
		/// </summary>
		private int _slotIndex = -1;

        public string id 
        {
            get { return _id; }
        }

		public UnityEngine.Transform root { get { return _root; } }
		
		/// <summary>
		/// A new wrapper is built on every access, but it wraps the same _components array,
		/// including any entries Start has nulled.
		/// </summary>
		public Game.Common.ReadOnlyArray<object> components { get { return new Game.Common.ReadOnlyArray<object>(_components); } }
		public IActor actor { get; private set; }

        public int slotIndex
        {
            get { return _slotIndex; }
        }

        public string equipmentName
        { 
            get
            {
                // With server balance enabled, the stored name is returned as is. Otherwise it is
                // used as a localization key for GetText.
                if (ApplicationContext.ServerBalanceService.IsServiceEnabled)
                {
                    return _equipmentName;
                }
                else
                {
                    return Game.Localization.Localization.GetText(_equipmentName, false);
                }
            }
        }

        public Dictionary<byte, object> customProperties { get; private set; }

	    protected virtual void Awake()
	    {
	        base.Awake();
	        // This is null when no EquipmentPorts is present. HasMountOffset then reports false
	        // and GetMountOffset returns zero.
	        _ports = GetComponent<EquipmentPorts>();
	    }

	    private void OnDestroy()
		{
			SetSlot(null, -1);
		}
		
		protected virtual void Start()
		{
			for (int i = 0; i < _components.Length; ++i)
			{
				var comp = _components[i];
				if (comp != null)
				{
                    var equipmentComponent = comp as IEquipmentComponent;
                    if (equipmentComponent != null)
                    {
                        equipmentComponent.Equipment = this;
                    }
				}
				else
				{
					// A destroyed component compares equal to null under Unity's overloaded ==.
					// Storing a real null means later as casts and checks never see the dead
					// object.
					_components[i] = null;
				}
			}

            // Uses whatever actor is set at this point, which is null unless SetSlot ran before
            // Start.
            Hitable.InitHitables(actor, _root.gameObject);
		}

		public void SetSlot(IActor slotActor, int slotIndex)
		{
			// The index is stored on every call. The rest runs only when the actor changes, so
			// repeating a call with the same actor updates the index alone.
			_slotIndex = slotIndex;

            if (slotActor != actor)
            {
                actor = slotActor;

                for (int i = 0; i < _components.Length; ++i)
                {
                    var comp = _components[i];
                    var equipmentComponent = comp as IEquipmentComponent;
                    if ((equipmentComponent != null) && (!ReferenceEquals(equipmentComponent.Equipment, this)))
                    {
                        equipmentComponent.Equipment = this;
                    }

                    var slotDependant = comp as IActorDependent;
                    if (slotDependant != null)
                        slotDependant.actor = slotActor;

                }

                // Layers are copied only when binding to an actor. On unbinding the objects keep
                // the previous actor's layer.
                if (actor != null && _objectsToAssignActorLayer != null)
                {
                    int actorLayer = actor.root.gameObject.layer;

                    for (int i = 0; i < _objectsToAssignActorLayer.Length; ++i)
                    {
                        var go = _objectsToAssignActorLayer[i];
                        if (go != null)
                        {
                            go.layer = actorLayer;
                        }
                    }
                }

                var mech = actor as Mech;
                if (mech != null)
                {
                    // Only Mech actors carry a skin. Other actor types leave the current skin in
                    // place.
                    skinId = mech.SkinId;
                }

                var damageController = Common.Iface.FindIfaceInChildren<IDamageController>(gameObject);
                if(damageController != null)
                {
                    // The owner is assigned even when the new actor is null, which clears it on
                    // unbinding.
                    damageController.owner = actor;
                }
            }
		}

        public Object GetPrefabObject()
        {
            return gameObject;
        }

        public IResource Make()
        {
            // Activates an instance from the object cache for this prefab. If the activated object
            // is not an IResource, the as cast returns null.
            return ObjectCacheManager.instance.GetCache(gameObject).TryActivate() as IResource;
        }

        public CaptureSetup Get3DCaptureSetup()
        {
            return _equipCaptureSetup;
        }

        public void Set3DCaptureSetup(CaptureSetup original)
        {
            _equipCaptureSetup = original;
        }

        /// <summary>
        /// The dictionary is created lazily. A null value removes an existing key, while a null for
        /// an absent key is stored as a null entry.
        /// </summary>
        public void SetCustomProperty (byte key, object value) 
        {
            if (customProperties == null)
            {
                customProperties = new Dictionary<byte, object>();
            }

            if (customProperties.ContainsKey (key) && value == null)
            {
                customProperties.Remove (key);

                return;
            }

            customProperties [key] = value;
        }

        /// <summary>
        /// Copies id, name and description from the configurator. Skin and slot are untouched.
        /// </summary>
        public void Apply(EquipmentConfigurator conf)
        {
            _id = conf.id;
            _equipmentName = conf.equipmentName;
            _equipmentDescription = conf.equipmentDesc;
        }

        public string skinId
        {
            set
            {
                // Setting the current id again does nothing, so SetSlot can push the same Mech
                // skin repeatedly at no cost.
                if (object.Equals(_skinId, value))
                {
                    return;
                }

                // The id is stored before the material lookup. An unknown skin therefore still
                // changes _skinId but leaves renderers as they were.
                _skinId = value;
                var mat = Mech.GetSkin(_skinId);
                if (mat == null)
                {
                    return;
                }

                var equipLodMeshMap = GetComponent<LODMeshMap>();
                if (equipLodMeshMap == null)
                {
                    Diagnostics.Debug.LogWarning("No LODMeshMap component found for apply skin");
                    return;
                }

                // Every MeshRenderer under every LOD level gets the skin material through
                // sharedMaterial.
                for (int i = 0; i < equipLodMeshMap.count; i++)
                {
                    var equipMeshFilters = equipLodMeshMap[i];
                    for (int j = 0; j < equipMeshFilters.count; j++)
                    {
                        var renderer = equipMeshFilters[j].GetComponent<MeshRenderer>();
                        if (renderer != null)
                        {
                            renderer.sharedMaterial = mat;
                        }
                    }
                }
            }
        }

        #region IEquipment implementation

        bool IEquipment.HasMountOffset
	    {
	        get { return _ports != null; }
	    }

        UnityEngine.Vector3 IEquipment.GetMountOffset(EquipmentFlags flags)
	    {
	        // Delegates to the first port whose flags overlap the request, with zero when there
	        // are no ports.
	        return _ports != null ? _ports.GetMatchedOffset(flags) : UnityEngine.Vector3.zero;
	    }

		public string GetEquipmentName()
		{
			return _equipmentName;
		}

		public string GetEquipmentDesc()
		{
			return _equipmentDescription;
		}
        /// <summary>
        /// The base type reports no suit flags and zero energy and weight needs. Subclasses
        /// override these.
        /// </summary>
        public virtual EquipmentFlags GetSuitFlags()
        {
            return 0;
        }

        public virtual float GetEnergyRequirements()
        {
            return 0.0f;
        }

        public virtual float GetWeightRequirements()
        {
            return 0.0f;
        }
        #endregion IEquipment implementation
    }
}
