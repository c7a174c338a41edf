/*
 * Implements the combat mech actor and exposes its subsystems through many IHas interfaces. Awake
 * builds the animation controller, motion, jumping, energy shield, equipment slots, dynamics,
 * aiming, targeting, status effects and healer info from serialized configs, and clears each
 * config once it has been used. ApplyBalance, called for spawned prefabs, rebuilds motion and
 * copies id, texts, speed and max HP from either a server balance record or the configurator. The
 * rest answers UI and network queries: skin switching, inventory and client data serialization,
 * slot layout lookups with a left/right split, and ability lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Game;
using Game.Actor;
using Game.Common;
using Game.Actor.Components;
using Game.AnimActor;
using Game.Skin;
using Game.Core;
using Game.Equipment;
using Game.Weapon;
using Game.ActorTools;
using Game.Resource;
using Game.Damage;
using Game.StatusEffects;
using Game.Localization;
using GameUI;

[AddComponentMenu("Game/Mech/Mech")]

public class Mech : BaseCombatActor,
	Game.Actor.IPhysical, 			Game.Common.IVerticalMetrics,
	Game.Common.IHas<AnimationController>,	Game.Common.IHas<IMotion>, 		Game.Common.IHas<IEquipmentSlotCollection>,
	Game.Common.IHas<IAimingController>,	Game.Common.IHas<ITargetController>, Game.Common.IHas<ITargetLocking>, 
	Game.Common.IHas<IJumping>, 		Game.Common.IHas<IEnergyShieldOwner>,Game.Common.IHas<MechDynamics>,
	Game.ActorNetwork.INetActor,		Game.ActorTools.IActorResource,	Game.Resource.IResourceSource,
	ICapture3DView,			Game.ActorTools.IActorInstantiateData,
	Game.ActorTools.IActorInstantiateClientData,	IMechInfo,
	IInitialSetup,			Game.Common.IHas<Game.Actor.Stats.IActorStats>, Game.Common.IHas<IStatusEffectManager>,
	Game.Actor.IRenderable,		ISkinnable, 			IHangarMech,
	Game.Common.IHas<IHealerInfo>,	Game.Common.IHas<MechStatsComponent>
{
	/// <summary>
	/// _height is the top offset reported by GetVerticalOffsets. _aimPointHeight is the distance
	/// above the root, along its up axis, used for aimPoint.
	/// </summary>
	[SerializeField] float _height;
	[SerializeField] float _aimPointHeight;

	public float aimPointHeight
	{
		get { return _aimPointHeight; }
		set { _aimPointHeight = value; }
	}

	#region Abilities
	public enum AbilityEnum
	{
		NONE = -1,
		JUMP,
		STORM,
		JAMMER,
		SIEGE,
		CARNAGE,
	}
	#endregion Abilities

	#region Common and optional components

	[SerializeField] protected AnimationController.Config animControllerConfig;
	[SerializeField] protected AnimMotion.Config animMotionConfig;
	[SerializeField] protected AnimJumping.Config animJumpingConfig;
	[SerializeField] protected MechDynamics.Config mechDynamicsConfig;
	[System.Obsolete][SerializeField] protected MechEquipmentSlotCollection.Config mechEquipmentSlotCollectionConfig;
	[SerializeField] MonoBehaviour _aimingControllerComponent;
	[SerializeField] protected LockableTargetController.Config targetControllerConfig;

	private AnimationController _animController;
	private IMotion _motion;
	private IJumping _jumping;
	private IEnergyShieldOwner _energyShieldOwner;
	private MechDynamics _mechDynamics;
	private IEquipmentSlotCollection _equipmentSlotCollection;
	private IAimingController _aimingController;
	private ITargetController _targetController;
	MechEquipmentSlotCollection.Config _slotsConfig;

	AnimationController Game.Common.IHas<AnimationController>.iface { get { return _animController; } }
	/// <summary>
	/// Body rotation is forced off when no BaseFP exists. BaseFP, if present, and the aiming
	/// component seen as a Turret are queued as animation dependents.
	/// </summary>
	protected virtual AnimationController InitAnimController()
	{
		var baseFP = GetComponent<BaseFP>();
		if (animControllerConfig.enableRotateBody && baseFP == null)
			animControllerConfig.enableRotateBody = false;
		var result = new AnimationController(animControllerConfig);
		result.actor = this;
		if (baseFP != null) result.AddToAnimDependentQueue(baseFP);
		result.AddToAnimDependentQueue(_aimingControllerComponent as Turret);
		return result;
	}

	IMotion Game.Common.IHas<IMotion>.iface { get { return _motion; } }
	protected virtual IMotion InitMotion()
	{
		return new AnimMotion(animMotionConfig) { actor = this };
	}

	IJumping Game.Common.IHas<IJumping>.iface { get { return _jumping; } }
	IEnergyShieldOwner Game.Common.IHas<IEnergyShieldOwner>.iface { get { return _energyShieldOwner; } }
	protected virtual IJumping InitJumping()
	{
		return new AnimJumping(animJumpingConfig) { actor = this };
	}

	MechDynamics Game.Common.IHas<MechDynamics>.iface { get { return _mechDynamics; } }
	protected virtual MechDynamics InitDynamics() 
	{ 
		return new MechDynamics(mechDynamicsConfig) { actor = this };
	}

	IEquipmentSlotCollection Game.Common.IHas<IEquipmentSlotCollection>.iface { get { return _equipmentSlotCollection; } }
	/// <summary>
	/// The slot layout comes from a MechPorts component when one is present, otherwise from the
	/// obsolete serialized config. _slotsConfig keeps whichever was chosen for the IMechInfo slot
	/// queries, while the collection receives both.
	/// </summary>
	protected virtual IEquipmentSlotCollection InitEquipmentSlotCollection()
	{
		var mechPorts = GetComponent<MechPorts>();
		var config = mechPorts != null ? mechPorts.ports : null;
		_slotsConfig = config ?? mechEquipmentSlotCollectionConfig;
		return new MechEquipmentSlotCollection(config, mechEquipmentSlotCollectionConfig) { actor = this };
	}

	IAimingController Game.Common.IHas<IAimingController>.iface { get { return _aimingController; } }
	/// <summary>
	/// Gives the serialized aiming component this actor if it is IActorDependent. The result is
	/// null unless the component also implements IAimingController.
	/// </summary>
	protected virtual IAimingController InitAimingController()
	{
		var actorDependent = _aimingControllerComponent as IActorDependent;
		if (actorDependent != null) actorDependent.actor = this;
		return actorDependent as IAimingController;
	}

	ITargetController Game.Common.IHas<ITargetController>.iface { get { return _targetController; } }
	/// <summary>
	/// Target locking is the target controller itself when it implements ITargetLocking, and null
	/// otherwise.
	/// </summary>
	ITargetLocking Game.Common.IHas<ITargetLocking>.iface { get { return _targetController as ITargetLocking; } }
	protected virtual ITargetController InitTargetController()
	{
		return new LockableTargetController(targetControllerConfig) { actor = this };
	}
	#endregion Common and optional components

	public override Vector3 aimPoint
	{
		get {
			if (root == null)
				return Vector3.zero;
			// Example: a root at (0,0,0) with up (0,1,0) and _aimPointHeight 2.5 gives (0,2.5,0);
			// a tilted root tilts the offset with it.
			return root.position + root.up.normalized * _aimPointHeight;
		}
	}

	[SerializeField] string _id;
	public string id { get { return _id; } }

	[SerializeField] string _modelName;		// Displayed mech name
	[SerializeField] string _modelDesc;		// Displayed mene description
	[SerializeField] string _skinId;
	[SerializeField] float _averageSpeed;		// Magic UI stub
	public float GarageSlotOffset { get { return _garageSlotOffset; } }

	[SerializeField] CaptureSetup _mechCaptureSetup;	// prebuilded builded game object for render into UIRenderTexture

	[SerializeField] float _garageSlotOffset;	// Used for show mech info UI widget
	[SerializeField] public Vector3 _spawnPanelOffset;	//Used for show UI widget while mech spawning

	public Rigidbody rigidbody { get; private set; }

	public SkinnedMeshRenderer[] SkinnedMeshRenderers
	{
		// A fresh search of all children runs on every read.
		get { return gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(); }
	}

	#region I[Mech]Data impl
	public void GetVerticalOffsets(out float topOffset, out float bottomOffset)
	{
		topOffset = _height;
		bottomOffset = 0;
	}
	#endregion // I[Mech]Data impl

	#region INetActor
	int Game.ActorNetwork.INetActor.id { get; set; }
	public Game.ActorNetwork.IActorNetwork actorNetwork { get; set; }
	#endregion // INetActor

	#region IActorResource impl
	public UnityEngine.Object GetPrefabObject() 
	{
		return gameObject;
	}

	public IResource Make()
	{
		// Instantiates a copy of this whole mech and returns it as the new resource.
		return Instantiate(this);
	}
	#endregion

	#region IResource

	public string inventoryId { get; set; }
	/// <summary>
	/// Resolves a skin id through the ISkin resource provider. The stored object may be a Material
	/// itself, or a GameObject carrying an ISkin whose material is used. Null or empty ids and
	/// unresolved objects give null.
	/// </summary>
	public static Material GetSkin(string skinId)
	{
		if (string.IsNullOrEmpty(skinId))
			return null;
		var mat = null as Material;
		var prefab = ResourceProvider<ISkin>.instance.GetPrefabObject(skinId);
		if (prefab == null) {
        } else if (prefab is Material) {
            mat = prefab as Material;
        } else {
			var skin = Iface.FindIface<ISkin>(prefab as GameObject);
			if (skin != null)
				mat = skin.material;
		}
		return mat;
	}

	public string SkinId { 
		get { return _skinId; }
		set {
			// Empty ids, unchanged ids, a missing provider and ids with no material are all
			// ignored, and the current skin stays in place. Only once a material is found is
			// _skinId updated and the material assigned as sharedMaterial on every child skinned
			// renderer.
			if (string.IsNullOrEmpty(value) || _skinId.Equals(value))
				return;
			if (ResourceProvider<ISkin>.instance == null)
				return;
			var mat = GetSkin(value);
			if (mat == null)
				return;
			_skinId = value;
			SkinnedMeshRenderer[] renderers = SkinnedMeshRenderers;
			for (int i = 0; i < renderers.Length; i++)
			{
				if (renderers[i].sharedMaterial.Equals(mat) == false)
					renderers[i].sharedMaterial = mat;
			} 
		}
	}

	public string modelName {
		get {
			// With server balance on, the stored name is returned as is; otherwise it is passed to
			// localization as a key.
			if (ApplicationContext.ServerBalanceService.IsServiceEnabled)
				return _modelName;
			return Game.Localization.Localization.GetText(_modelName, false);
		}
	}
	public string modelDesc { get { return _modelDesc; } }
	public float averageSpeed { get { return _averageSpeed; } }
	public Vector3 mechDirection { get { return root.forward;} }

	public CaptureSetup Get3DCaptureSetup()
	{
		return _mechCaptureSetup;
	}

	public void Set3DCaptureSetup(CaptureSetup original)
	{
		_mechCaptureSetup = original;
	}

	protected override void StartActor()
	{
		base.StartActor();
		// Hitables are set up on the root only after the base start has run.
		Hitable.InitHitables(this, root.gameObject);
	}

	public byte[] Serialize()
	{
		// The network payload is just the inventory id as ASCII bytes. A null or empty id sends an
		// empty array, which Deserialize turns back into an empty string.
		if (string.IsNullOrEmpty(inventoryId))
			return Game.Common.Array<byte>.empty;
		return Encoding.ASCII.GetBytes(inventoryId);
	}

	public void Deserialize(byte[] data)
	{
		inventoryId = Encoding.ASCII.GetString(data);
	}

	[Serializable]
	struct MechData
	{
		public string _inventoryId;
		public string _skinId;
	}

	public byte[] SerializeClientData()
	{
		var mechData = new MechData() { _inventoryId = inventoryId, _skinId = SkinId };

		return SerializationUtils.ObjectToByteArray(mechData);
	}

	public void DeserializeClientData(byte[] data)
	{
		// Null or empty data leaves the mech unchanged. Decoding and skin errors are swallowed,
		// and inventoryId may already be updated when the SkinId assignment fails.
		if (data == null || data.Length == 0)
			return;
		try
		{
			var mechData = (MechData)SerializationUtils.ByteArrayToObject(data);
			inventoryId = mechData._inventoryId;
			SkinId = mechData._skinId;
		}
		catch (Exception)
		{
			//Ignore exception
		}
	}
	#endregion

	#region IMechInfo

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	public string GetModelName()
	{
		return _modelName;
	}

	public string GetModelDesc()
	{
		return !string.IsNullOrEmpty(_modelDesc) ? _modelDesc : _modelName + " desc";
	}

	public float GetAverageSpeed()
	{
		return _averageSpeed;
	}

	public float GetMaxHP()
	{
		Game.Damage.DamageController dmgController = gameObject.GetComponent<Game.Damage.DamageController>();
		// Max HP is truncated to a whole number, so 1250.7 becomes 1250. Without a
		// DamageController the result is 0.
		if (dmgController != null)
			return (int)dmgController.maxHP;
		return 0; //temp (if nothing present, we want to see something)
	}

	public int GetSlotsCount()
	{
		return _slotsConfig.slots.Length;
	}

	public EquipmentFlags GetSlotFlags(int slotIdx)
	{
		if (slotIdx >= 0 && slotIdx < _slotsConfig.slots.Length)
			return _slotsConfig.slots[slotIdx].Flags;
		return 0; //temp (if nothing present, we want to see something)
	}

	public EquipmentPositionsMap GetSlotPosFlag(int slotIdx)
	{
		if (slotIdx >= 0 && slotIdx < _slotsConfig.slots.Length)
			return _slotsConfig.slots[slotIdx].PositionFlag;
		return EquipmentPositionsMap.None; //temp (if nothing present, we want to see something)
	}

	public FireButton GetSlotFireButton(int slotIdx)
	{
		if (slotIdx >= 0 && slotIdx < _slotsConfig.slots.Length)
			return _slotsConfig.slots[slotIdx].fireButton;
		return FireButton.SlotIndex; //temp (if nothing present, we want to see something)
	}

	public List<int> GetSlotsByPos(EquipmentPositionsMap pos, System.Collections.BitArray allowedSlots)
	{
		// Only Left and Right build a side direction from the mech's facing. For any other pos the
		// vector stays zero, every dot product is 0, which is below the 0.1 threshold, and the
		// list comes back empty.
		var rot = Quaternion.LookRotation(this.mechDirection);
		var calcVector = Vector3.zero;
		if (pos == EquipmentPositionsMap.Left)
		{
			calcVector = (rot * Vector3.left).normalized;
		}
		else if (pos == EquipmentPositionsMap.Right)
		{
			calcVector = (rot * Vector3.right).normalized;
		}

		return GetSlotsProjectedToVectorSortedByHeigh(calcVector, 0.1f, allowedSlots);
	}

	public IAbility GetAbility()
	{
		// Returns the first IAbility component whose MonoBehaviour is enabled, in GetComponents
		// order, skipping disabled abilities.
		foreach (var ability in GetComponents<IAbility>())
		{
			if (ability != null && (ability as MonoBehaviour).enabled)
			{
				return ability;
			}
		}
		return null;
	}

	public string GetAbilityName()
	{
		var ability = GetAbility();
		return ability != null ? ability.GetAbilityName() : string.Empty;
	}

	public string GetAbilityIcon()
	{
		var ability = this.GetAbility();
		return ability != null ? ability.GetAbilityIcon() : string.Empty;
	}

	#endregion

	#region BaseObject
	protected override void Awake ()
	{
		base.Awake();
		// Each config is nulled right after its subsystem is built, so these Init methods cannot
		// be rerun from the same data. ApplyBalance refills animMotionConfig before calling
		// InitMotion again.
		_animController = InitAnimController(); animControllerConfig = null;
		_motion = InitMotion(); animMotionConfig = null;
		_jumping = InitJumping(); animJumpingConfig = null;
		_energyShieldOwner = new EnergyShieldOwner(this);
		_equipmentSlotCollection = InitEquipmentSlotCollection();

		rigidbody = GetComponent<Rigidbody>();

		_mechDynamics = InitDynamics(); mechDynamicsConfig = null;
		_aimingController = InitAimingController(); _aimingControllerComponent = null;
		_targetController = InitTargetController(); targetControllerConfig = null;
		_statusEffectManager = new StatusEffectManager() { actor = this };
		_healerInfo = new HealerInfo() { actor = this };
	}

	protected override void OnDestroy()
	{
		// Releases subsystem references after the base teardown; status effects, healer info and
		// stats are not cleared here.
		base.OnDestroy();

		_animController = null;
		_motion = null;
		_jumping = null;
		_energyShieldOwner = null;
		_mechDynamics = null;
		_equipmentSlotCollection = null;
		_aimingController = null;
		_targetController = null;
	}

	#endregion // BaseObject

	public void ApplyBalance(MechConfigurator config, BattleMechs.Client.Message.balance.MechBalance balance)
	{
		// Motion is rebuilt from the configurator's config before the branch, so the speedScale
		// set later in the server branch applies to this new motion. The DamageController is
		// looked up on this object or a parent and must exist.
		SkinId = config.SkinId;
		var dmg = GetComponentInParent<DamageController>();
		animMotionConfig = config.animMotionConfig;
		_motion = InitMotion(); animMotionConfig = null;
		if (balance == null)
		{
			_id = config.id;
			name = _id;
			_modelName = config.mechName;
			_modelDesc = config.mechDesc;
			_averageSpeed = config.averageSpeed;
			dmg.maxHP = config.maxHp.Value;
			return;
		}
		// With a record, the object is named after its complex id and the server values replace
		// the configurator's.
		_id = balance.ComplexId();
		name = _id;
		_modelName = balance.Name;
		_modelDesc = balance.Description;
		_averageSpeed = balance.MoveSpeed;
		dmg.maxHP = balance.HealthPoints;
		_motion.speedScale = (float)balance.SpeedScale;
	}

	private Vector3 GetSlotPoint(int slotIdx)
	{
		if (slotIdx < 0 || slotIdx >= _slotsConfig.slots.Length)
			return Vector3.zero;
		return _slotsConfig.slots[slotIdx].mountPoint.position;
	}

	private Vector3 _slotsCenter = Vector3.zero;

	/// <summary>
	/// Returns the unit direction from aimPoint to the slot's mount point; an out-of-range index
	/// gives a zero vector.
	/// </summary>
	private Vector3 GetSlotVector(int slotIdx)
	{
		if (slotIdx < 0 || slotIdx >= GetSlotsCount())
			return Vector3.zero;

		if (_slotsCenter == Vector3.zero)
		{
			var slotsCenterBounds = new Bounds(GetSlotPoint(0), Vector3.zero);
			for (int i = 1; i < GetSlotsCount(); i++)
			{
				slotsCenterBounds.Encapsulate(GetSlotPoint(i));
			}
			_slotsCenter = slotsCenterBounds.center;
		}

		return (GetSlotPoint(slotIdx) - this.aimPoint).normalized;
	}

	/// <summary>
	/// Keeps each allowed slot whose direction from aimPoint has a dot product of at least
	/// minProjectionValue with targetDirection, then sorts them by mount point world height,
	/// highest first. Example at threshold 0.1: a slot 30 degrees off the direction projects to
	/// about 0.87 and is kept, while one 85 degrees off gives about 0.09 and is dropped.
	/// </summary>
	private List<int> GetSlotsProjectedToVectorSortedByHeigh(Vector3 targetDirection, float minProjectionValue, System.Collections.BitArray allowedSlots)
	{
		var projectedSlots = new List<int>();
		for (int i = 0; i < GetSlotsCount(); i++)
		{
			if (allowedSlots[i])
			{
				var slotVector = GetSlotVector (i);
				var proj = Vector3.Dot (slotVector, targetDirection);
				if (proj >= minProjectionValue) {
					projectedSlots.Add (i);
				}
			}
		}

		projectedSlots.Sort((a, b) =>
			{
				var pointA = GetSlotPoint(a);
				var pointB = GetSlotPoint(b);
				return pointB.y.CompareTo(pointA.y);
			}
		);
		return projectedSlots;
	}

	#region IInitialSetup implement
	public void InitialSetup()
	{
	}
	#endregion // IInitialSetup implement

	#region IHealable

	IStatusEffectManager _statusEffectManager;
	IStatusEffectManager Game.Common.IHas<IStatusEffectManager>.iface { get { return _statusEffectManager; } }

	[SerializeField] Game.Actor.Stats.ActorStats _stats;
	Game.Actor.Stats.IActorStats Game.Common.IHas<Game.Actor.Stats.IActorStats>.iface { get { return _stats; } }

	HealerInfo _healerInfo;
	IHealerInfo Game.Common.IHas<IHealerInfo>.iface { get { return _healerInfo; } }

	/// <summary>
	/// The public iface property also satisfies IHas&lt;MechStatsComponent&gt;. UpdateMechStats
	/// replaces its stats wholesale.
	/// </summary>
	readonly MechStatsComponent _mechStats = new MechStatsComponent();
	public MechStatsComponent iface { get { return _mechStats; } }

	public void UpdateMechStats(BattleMechs.Client.Message.Battle.Stats.MechStats newStats)
	{
		_mechStats.Stats = newStats;
	}

	#endregion
}
