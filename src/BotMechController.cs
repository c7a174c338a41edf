/*
 * Drives one bot mech. Awake caches the mech's motion, targeting, aiming, equipment, damage and
 * jump interfaces, and Start equips the configured weapons and may activate the bot. Activation
 * subscribes to equipment, target, health and destruction events, which are passed on through the
 * public Action callbacks. Movement is built from nested coroutines: following re-plans navigation
 * when the target shifts, navigation walks NavMesh path corners, and each corner is reached by a
 * point-movement coroutine that polls for arrival. Turret aiming runs in its own coroutine, which
 * can also schedule shots per weapon by range and line of fire.
 */
using Scripts.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.AI;
using Game.Actor;
using Game.Core;
using BattleMechs.Client.Message;
using Game.Damage;
using Game.ActorNetwork;
using Game.Equipment;
using Game.Resource;
using Game.Weapon;
using BattleMechs.Client.STE.ClientServerCommand;
using Game.Match;
using Game.Common;
using Game.Utils;

/// <summary>
/// Implements IBot for spawners and IBotResource so a resource provider can clone it through Make.
/// </summary>
public class BotMechController : BehaviourActorComponent, IBot, IBotResource
{
	public bool AutoActivateOnStart = false;
	public bool showDebug = false;
	public EquipmentCfg[] equipments;
	public string nickName;

	/// <summary>
	/// Horizontal arrival radius used by IsNear, compared squared, so 15 means within 15 units
	/// ignoring height.
	/// </summary>
	public float movementTargetRadius = 15f;
	/// <summary>
	/// Navigation keeps planning paths only while the horizontal distance to the destination is
	/// above this, so with 150 a destination 100 units away starts no path at all.
	/// </summary>
	public float minDistanceForRenavigate = 150f;
	/// <summary>
	/// When true, the turret-follow coroutine also calls ShootWeaponInRange on each tick.
	/// </summary>
	public bool attackFollowingTarget = true;
	/// <summary>
	/// Seconds between follow re-checks, also used as the lifetime of debug path lines.
	/// </summary>
	public float newNavigationPeriod = 3f;
	public float checkArrivalPeriod = 0.1f;
	public float turretDirectionUpdatePeriod = 0.5f;
	public bool checkCollisionOnShoot = true;
	public bool randomMovementOnNavigationEnd = true;
	/// <summary>
	/// Search radius for snapping the start and destination onto the NavMesh; when nothing is found
	/// within it, the raw position is used.
	/// </summary>
	public float navigationSampleRadius = 50f;
    /// <summary>
    /// Layer mask for the line-of-fire trace in ShootWeaponInRange; Awake resets it to the team
    /// default.
    /// </summary>
    public LayerMask traceMask { get; set; }

	/// <summary>
	/// When true, playerId and mechId read debugServerProperties even in non-debug builds.
	/// </summary>
	public bool useDebugIdsOnRelease = true;
	public ServerCfg debugServerProperties;
	public ServerCfg releaseServerProperties;

	public Action<Vector3> onMoveStarted;
	public Action<Vector3> onMoveEnded;

	public Action<Vector3> onNavigationStarted;
	public Action<Vector3> onNavigationEnded;
	public Action<Vector3> onNavigationError;

	public Action<Vector3> onTargetChanged;
	public Action onEquipmentLost;

	public Action<float> onHealthChanged;
	public Action onDestructed;
	public Action<bool> onCanShoot;

	private IMotion _mechMotion;
	private ITargetController _mechTargetController;
	private IAimingController _mechAiming;
	private IEquipmentSlotCollection _equipmentCollection;
	private IDamageController _damageController;
	private IJumping _botJumpAbility;

	private Mech _currentMech;
	private Transform _transform;
	private Vector3 _movementTarget;
	private List<IShootingWeapon> _shootingWeaponCollection = new List<IShootingWeapon>();
	/// <summary>
	/// Starts true and is only ever set to false, so ShootWeaponInRange raises onCanShoot(false) at
	/// most once per bot.
	/// </summary>
	private bool _canShoot = true;
	private Transform _followTarget;
	/// <summary>
	/// Number of weapons currently reporting a shooting lock, kept by OnLockShootingEvent.
	/// </summary>
	private int _lockedWeaponCount;

	/// <summary>
	/// Enumerator handles are kept so each Stop method can cancel exactly the coroutine its start
	/// method launched.
	/// </summary>
	private IEnumerator _currentMovementCoroutine;
	private IEnumerator _currentNavigationCoroutine;
	private IEnumerator _currentFollowCoroutine;
	private IEnumerator _currentFollowAimCoroutine;
    [SerializeField]
    private string _id;

    private bool _isBotActive;

    public string id{ get { return _id; } }
    public bool isBotActive{ get { return _isBotActive; } }
    public string name{ get { return nickName; } }
    public string playerId{get { return (UnityEngine.Debug.isDebugBuild || useDebugIdsOnRelease ? debugServerProperties : releaseServerProperties).playerId; }}
    public string mechId{get { return (UnityEngine.Debug.isDebugBuild || useDebugIdsOnRelease ? debugServerProperties : releaseServerProperties).mechId; }}
    public Mech mech { get { return _currentMech; } }

	/// <summary>
	/// Needs a Mech on the same GameObject; it becomes this component's actor, and the interfaces
	/// cached here are used by Start and Activate.
	/// </summary>
	private void Awake()
	{
		traceMask = TeamLayerUtils.DefaultLayerMask;
		_currentMech = GetComponent<Mech>();
		actor = _currentMech;
		_currentMech.inventoryId = "bot_mech";
		_transform = gameObject.transform;
		GetMechInterfaces();
	}

	/// <summary>
	/// Activation can be requested twice, by AutoActivateOnStart and by a BotMatch already in
	/// progress; the guard in Activate makes the second call do nothing.
	/// </summary>
	private void Start()
	{
		EquipMech();
		if (AutoActivateOnStart)
		{
			Activate();
		}

		if (Game.Match.Match.instance != null)
		{
			if (Match.instance is BotMatch match)
			{
				if (match.matchState == MatchState.InProgress)
				{
					Activate();
				}
			}
		}
	}

	public UnityEngine.Object GetPrefabObject()
	{
		return gameObject;
	}

	/// <summary>
	/// The guard prevents double subscription, which would relay every event twice. SendMessage
	/// calls BotActivated on the components of this GameObject.
	/// </summary>
	public void Activate()
	{
		if (true == _isBotActive)
			return;
		
		SubscribeToEvents();
		_isBotActive = true;
		this.SendMessage("BotActivated");
	}

	private void OnEnable()
	{
	}

	/// <summary>
	/// Unsubscribing here lets a later Activate subscribe again without duplicate handlers.
	/// </summary>
	public override void OnActorDeactivate()
	{
		UnSubscribeFromEvents();
		_isBotActive = false;
	}

	public override void OnActorDestroy()
	{
		base.OnActorDestroy();
		_isBotActive = false;
	}

	/// <summary>
	/// StopFollow already stops navigation and movement, so the later calls repeat that work and
	/// listeners can receive onNavigationEnded and onMoveEnded more than once.
	/// </summary>
	public void StopAllActions()
	{
		if (this == null) return; // Поведение уже удалено

		StopFollow();
		StopNavigation();
		StopMovement();
		StopShootAllWeapon();
		StopTurretTargetFollow();
	}

	private void GetMechInterfaces()
	{
		_mechTargetController = Game.Common.Iface.FindIface<ITargetController>(_currentMech);
		_mechAiming = Game.Common.Iface.FindIface<IAimingController>(_currentMech);
		_mechMotion = Game.Common.Iface.FindIface<IMotion>(_currentMech);
		_equipmentCollection = Game.Common.Iface.FindIface<IEquipmentSlotCollection>(_currentMech);
		_damageController = Game.Common.Iface.FindIface<IDamageController>(_currentMech);
		_botJumpAbility = Game.Common.Iface.FindIface<IJumping>(_currentMech);
	}

	private void SubscribeToEvents()
	{
		_equipmentCollection.EquipmentChangedEvent += OnEquipmentChangedEvent;
		_mechTargetController.TargetChangedEvent += OnTargetChangedEvent;
		_damageController.HPChangedEvent += OnDamagedEvent;
		_damageController.DestructedEvent += OnDestructedEvent;
	}

    private void UnSubscribeFromEvents()
    {
        _equipmentCollection.EquipmentChangedEvent -= OnEquipmentChangedEvent;
        _mechTargetController.TargetChangedEvent -= OnTargetChangedEvent;
        _damageController.HPChangedEvent -= OnDamagedEvent;
        _damageController.DestructedEvent -= OnDestructedEvent;
    }

	/// <summary>
	/// Reports the controller's current health, not the damage carried in damageInfo.
	/// </summary>
	private void OnDamagedEvent(IDamageController damageController, DamageInfo damageInfo)
	{
		onHealthChanged.SafeInvoke(_damageController.health);
	}

	/// <summary>
	/// Marks the bot inactive but leaves the event subscriptions in place; OnActorDeactivate
	/// removes them.
	/// </summary>
	private void OnDestructedEvent(IDamageController damageController, DamageInfo damageInfo)
	{
		_isBotActive = false;
		if (onDestructed != null)
		{
			onDestructed();
		}
	}

	/// <summary>
	/// A null target is not reported, so listeners are not told when the target is cleared.
	/// </summary>
	private void OnTargetChangedEvent(IAimTarget target)
	{
		if (onTargetChanged != null && target != null)
		{
			onTargetChanged(target.aimPoint);
		}
	}

	/// <summary>
	/// An Actor that does not implement IAimTarget becomes null through the cast and clears the
	/// target.
	/// </summary>
	public void SetTarget(Actor target)
	{
		_mechTargetController.target = target as IAimTarget;
	}

	public void Jump()
	{
		_botJumpAbility.Jump();
	}

	/// <summary>
	/// Collects every IShootingWeapon component from each equipped slot and subscribes to its lock
	/// event; running it twice would add each weapon and handler again.
	/// </summary>
	private void GetInitialWeaponCollection()
	{
		for (int i = 0; i < _equipmentCollection.count; i++)
		{
			var equipment = _equipmentCollection[i].equipment;
			if (equipment == null)
			{
				continue;
			}

			for (int j = 0; j < equipment.components.count; j++)
			{
				if (equipment.components[j] is IShootingWeapon)
				{
					var weapon = equipment.components[j] as IShootingWeapon;
					_shootingWeaponCollection.Add(weapon);
					weapon.LockShootingEvent += OnLockShootingEvent;
				}
			}
		}
	}

	/// <summary>
	/// Reports whether at least one weapon is unlocked: with 3 weapons and 2 locked, 2 &lt; 3 gives
	/// true; when the third locks, 3 &lt; 3 gives false.
	/// </summary>
	private void OnLockShootingEvent(bool isShootingLocked, IShootingWeapon weapon)
	{
		if (isShootingLocked)
		{
			_lockedWeaponCount++;
		}
		else
		{
			_lockedWeaponCount--;
		}

		onCanShoot.SafeInvoke(_lockedWeaponCount < _shootingWeaponCollection.Count);
	}

	/// <summary>
	/// Only removals are handled: weapons of newly added equipment are not added to the list.
	/// </summary>
	private void OnEquipmentChangedEvent(CollectionChangeInfo<IEquipment> equipment, IEquipmentSlot slot)
	{
		var equip = equipment.removedItem;
		if (equip != null)
		{
			for (int j = 0; j < equip.components.count; j++)
			{
				if (equip.components[j] is IShootingWeapon)
				{
					var weapon = equip.components[j] as IShootingWeapon;
					_shootingWeaponCollection.Remove(weapon);
					weapon.LockShootingEvent -= OnLockShootingEvent;
				}
			}
			if (onEquipmentLost != null)
			{
				onEquipmentLost();
			}
		}
	}

	/// <summary>
	/// int.MaxValue scheduled shots means firing continues until the count is reset to 0.
	/// </summary>
	public void StartShootAllWeapon()
	{
		foreach (var weapon in _shootingWeaponCollection)
		{
			weapon.scheduledShotCount = int.MaxValue;
		}
	}

	public void StopShootAllWeapon()
	{
		foreach (var weapon in _shootingWeaponCollection)
		{
			weapon.scheduledShotCount = 0;
		}
	}

	/// <summary>
	/// Range is the full 3D distance. An in-range weapon fires if the line is clear or if it is a
	/// RocketLauncher; otherwise it is held and counted. For example, with a blocked line, one
	/// rocket launcher and one gun, only the rocket fires and the count of 1 stays below 2, so no
	/// event is raised. If the count reaches the weapon total, which also happens with an empty
	/// weapon list, onCanShoot(false) is raised.
	/// </summary>
	public void ShootWeaponInRange(BaseBotBehaviour.Target target)
	{
		var range = (_transform.position - target.position).magnitude;
		var isCollision = false;
		var collisionCount = 0;
		if (BotSensor.IsNearCollision(this._transform.position, target.position, traceMask) && checkCollisionOnShoot)
		{
			isCollision = true;
		}

		foreach (var weapon in _shootingWeaponCollection)
		{
			if (range < weapon.maxRange)
			{
				if (!isCollision || (weapon is RocketLauncher))
				{
					weapon.scheduledShotCount = int.MaxValue;
				}
				else
				{
					weapon.scheduledShotCount = 0;
					collisionCount++;
				}
			}
			else
			{
				weapon.scheduledShotCount = 0;
			}
		}


		if (collisionCount >= _shootingWeaponCollection.Count)
		{
			if (_canShoot && onCanShoot != null)
			{
				onCanShoot(false);
			}

			_canShoot = false;
		}
	}

	/// <summary>
	/// The direction includes the height difference; when the target coincides with the mech,
	/// Normalize yields a zero vector.
	/// </summary>
	public void RotateTurretToTarget(Vector3 target)
	{
		var targetDir = target - _transform.position;
		targetDir.Normalize();
		_mechAiming.direction = targetDir;
	}

	/// <summary>
	/// Stops any previous aim coroutine first, so only one updates the turret at a time.
	/// </summary>
	public Coroutine TurretFollowTarget(BaseBotBehaviour.Target target)
	{
		StopTurretTargetFollow();
		_currentFollowAimCoroutine = RotateTurretToTargetCoroutine(target);
		return StartCoroutine(_currentFollowAimCoroutine);
	}

	public void StopTurretTargetFollow()
	{
		if (_currentFollowAimCoroutine != null)
		{
			StopCoroutine(_currentFollowAimCoroutine);
		}
	}

	/// <summary>
	/// The WaitForSeconds is built once and reused. The loop runs while target compares non-null
	/// and is otherwise ended by StopTurretTargetFollow.
	/// </summary>
	private IEnumerator RotateTurretToTargetCoroutine(BaseBotBehaviour.Target target)
	{
		YieldInstruction period = new WaitForSeconds(turretDirectionUpdatePeriod);
		while (target != null)
		{
			RotateTurretToTarget(target.position);
			if (attackFollowingTarget)
			{
				ShootWeaponInRange(target);
			}
			yield return period;
		}
	}

	/// <summary>
	/// Speed is always factor 1. A purely vertical input such as (0,5,0) normalizes to (0,1,0) and
	/// is rejected because it has no horizontal part; a zero vector passes and is sent to Move.
	/// </summary>
	public void MoveToDirection(Vector3 direction)
	{
		//Workaround
		if (_damageController.isDestructed)
		{
			return;
		}

		direction.Normalize();
		float tempSpeedFactor = 1f;
		if (Mathf.Abs(direction.y) >= 1f)
		{
			return;
		}
		_mechMotion.Move(direction, tempSpeedFactor);
		if (onMoveStarted != null)
		{
			onMoveStarted(_transform.position);
		}
	}

	/// <summary>
	/// Zeroing speedFactor halts the mech, and onMoveEnded fires on every call, even if the mech
	/// was not moving.
	/// </summary>
	public void StopMovement()
	{
		_mechMotion.speedFactor = 0f;
		if (onMoveEnded != null)
		{
			onMoveEnded(_transform.position);
		}

		if (_currentMovementCoroutine != null)
		{
			StopCoroutine(_currentMovementCoroutine);
		}
	}

	/// <summary>
	/// onNavigationEnded fires before cancelling, even when no navigation was running.
	/// </summary>
	public void StopNavigation()
	{
		if (onNavigationEnded != null)
		{
			onNavigationEnded(_transform.position);
		}

		if (_currentNavigationCoroutine != null)
		{
			StopCoroutine(_currentNavigationCoroutine);
		}

		StopMovement();
	}

	/// <summary>
	/// Components lie in [-0.3, 0.3] and are normalized in MoveToDirection, so only the direction
	/// matters. The mech keeps walking that way at full speed until something stops its movement.
	/// </summary>
	public void MoveInRandomDirectionAtTheEndOfnavigation()
	{
		if (randomMovementOnNavigationEnd && !_damageController.isDestructed)
		{
			var randomDirection = new Vector3(UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.3f, 0.3f), UnityEngine.Random.Range(-0.3f, 0.3f));
			MoveToDirection(randomDirection);
		}
	}

	/// <summary>
	/// this != null uses Unity's destroyed-object check, so a destroyed component skips
	/// StopCoroutine.
	/// </summary>
	public void StopFollow()
	{
		if (_currentFollowCoroutine != null && this != null)
		{
			StopCoroutine(_currentFollowCoroutine);
		}

		StopNavigation();
		StopMovement();
	}

	/// <summary>
	/// Motion starts at once in a straight line toward the point; the coroutine only watches for
	/// arrival and does not steer.
	/// </summary>
	private Coroutine MoveToPoint(Vector3 target)
	{
		StopMovement();
		var direction = target - base.transform.position;
		MoveToDirection(direction);
		_currentMovementCoroutine = MoveToPointCoroutine(target);
		return StartCoroutine(_currentMovementCoroutine);
	}

	private IEnumerator MoveToPointCoroutine(Vector3 target)
	{
		var frequency = new WaitForSeconds(checkArrivalPeriod);

		// If the mech is already within the radius, it stops immediately instead of waiting one
		// period.
		if (IsNear(_transform.position, target))
		{
			StopMovement();
			yield break;
		}
		while (!IsNear(_transform.position, target))
		{
			yield return frequency;
		}
		StopMovement();
	}

	/// <summary>
	/// The previous navigation coroutine is not stopped here, so callers run StopNavigation first,
	/// as FollowTargetCoroutine does.
	/// </summary>
	public void NavigateToPoint(Vector3 point)
	{
		StopMovement();
		_currentNavigationCoroutine = NavigateToPointCoroutine(point);
		StartCoroutine(_currentNavigationCoroutine);
	}

	/// <summary>
	/// Plans and walks whole paths until the mech is within minDistanceForRenavigate horizontally.
	/// For example, 400 units away with defaults, it walks the corners, each counted reached within
	/// 15 units, then stops once it is inside 150. A failed path calculation raises
	/// onNavigationError, leaves the loop and still ends normally.
	/// </summary>
	private IEnumerator NavigateToPointCoroutine(Vector3 point)
	{
		if (onNavigationStarted != null)
		{
			onNavigationStarted(point);
		}

		while (IsNavigationNeeded(_transform.position, point))
		{
			NavMeshPath path = new NavMeshPath();
			Vector3 source;
			Vector3 target;
			NavMeshHit hit;
			source = _transform.position;
			target = point;
			if (NavMesh.SamplePosition(_transform.position, out hit,
				navigationSampleRadius, NavMesh.AllAreas))
			{
				source = hit.position;
			}
			if (NavMesh.SamplePosition(point, out hit,
					navigationSampleRadius, NavMesh.AllAreas))
			{
				target = hit.position;
			}
			if (!NavMesh.CalculatePath(source, target, NavMesh.AllAreas, path))
			{
				if (onNavigationError != null)
				{
					onNavigationError(point);
				}
				break;
			}
			DebugDrawPath(path, newNavigationPeriod);
			var corners = path.corners;

			// Each corner's MoveToPoint coroutine is awaited, so corners are visited strictly in
			// order; the first corner is the path start, which usually finishes at once.
			for (var i = 0; i < corners.Length; i++)
			{

				var corner = corners[i];
				yield return MoveToPoint(corner);
			}
		}

		if (onNavigationEnded != null)
		{
			onNavigationEnded(_transform.position);
		}
		StopMovement();
	}

	/// <summary>
	/// Replaces any running follow coroutine but leaves the navigation it started running.
	/// </summary>
	public Coroutine FollowTarget(BaseBotBehaviour.Target target)
	{
		if (_currentFollowCoroutine != null)
		{
			StopCoroutine(_currentFollowCoroutine);
		}
		_currentFollowCoroutine = FollowTargetCoroutine(target);
		return StartCoroutine(_currentFollowCoroutine);
	}

	/// <summary>
	/// The first check waits one frame. After that, every newNavigationPeriod seconds it re-plans
	/// toward the target when the target has moved far enough, and when the loop ends it stops and
	/// wanders randomly.
	/// </summary>
	private IEnumerator FollowTargetCoroutine(BaseBotBehaviour.Target target)
	{
		yield return null;
		var frequency = new WaitForSeconds(newNavigationPeriod);
		while (target != null)
		{
			if (IsReNavigationNeeded(target.position))
			{
				StopNavigation();
				MoveInRandomDirectionAtTheEndOfnavigation();
				NavigateToPoint(target.position);
			}
			yield return frequency;
		}

		StopNavigation();
		MoveInRandomDirectionAtTheEndOfnavigation();
	}

	/// <summary>
	/// Example: with 150 the squared threshold is 22500, and only the horizontal offset counts.
	/// </summary>
	private bool IsNavigationNeeded(Vector3 position, Vector3 target)
	{
		Vector3 delta = position - target;
		delta.y = 0f;
		var result = delta.sqrMagnitude > minDistanceForRenavigate * minDistanceForRenavigate;

		return result;
	}

	/// <summary>
	/// _movementTarget is updated on every call, even when the result is false, so each check
	/// compares against the previous check's position. A target drifting 30 units per check never
	/// triggers re-navigation, while one 60 units off does. The first call compares against the
	/// origin.
	/// </summary>
	private bool IsReNavigationNeeded(Vector3 target)
	{
		const float senseDistance = 50f;
		var deltaMovement = _movementTarget - target;
		deltaMovement.y = 0f;
		_movementTarget = target;
		var result = deltaMovement.sqrMagnitude > senseDistance * senseDistance;

		return result;
	}

	private bool IsNear(Vector3 position, Vector3 target)
	{
		Vector3 delta = position - target;
		delta.y = 0f;

		return delta.sqrMagnitude < movementTargetRadius * movementTargetRadius;
	}

	/// <summary>
	/// The Conditional attributes remove calls to this method outside development builds and the
	/// editor.
	/// </summary>
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void DebugBot(string text)
	{
		if (!showDebug)
		{
			return;
		}
	}

	/// <summary>
	/// Draws the path as a chain of green segments from the mech through each corner, kept for time
	/// seconds.
	/// </summary>
	private void DebugDrawPath(NavMeshPath path, float time)
	{
		if (!showDebug)
		{
			return;
		}
		var curPos = _transform.position;
		foreach (var pos in path.corners)
		{
			Debug.DrawLine(curPos, pos, Color.green, time);
			curPos = pos;
		}
	}

	/// <summary>
	/// Config index i goes to slot i, limited to the smaller count, so 4 configs and 3 slots use
	/// indices 0 to 2. Null or empty-id entries leave their slot out. Weapons are collected only
	/// after equipping.
	/// </summary>
	private void EquipMech()
	{
		IEquipmentSlotCollection equipSlots = Game.Common.Iface.FindIface<IEquipmentSlotCollection>(_currentMech);
		
		List<SlotsKeyValuePair> equipmentList = new List<SlotsKeyValuePair>();
		for (int keyValue = 0; keyValue < Mathf.Min(equipments.Length, equipSlots.count); keyValue++)
		{
			if (equipments[keyValue] != null && !string.IsNullOrEmpty(equipments[keyValue].equipmentId))
			{
				SlotsKeyValuePair slotsKVP = new SlotsKeyValuePair
				{
					key = keyValue,
					value = new IdWithType
					{
						typeId = equipments[keyValue].equipmentId,
						level = equipments[keyValue].level,
					}
				};
				equipmentList.Add(slotsKVP);
			}
		}

		EquipmentFactory.EquipMechActor(_currentMech, equipmentList);
		GetInitialWeaponCollection();
	}

	/// <summary>
	/// Instantiate on a component clones its whole GameObject and returns the matching component on
	/// the copy.
	/// </summary>
	public IResource Make()
	{
		return Instantiate(this);
	}

	public UnityEngine.Object prefabObject { get { return gameObject; } }

	/// <summary>
	/// Equipment type id and level for the slot with the same index as this entry.
	/// </summary>
	[Serializable]
	public class EquipmentCfg
	{
		public string equipmentId;
		public int level;
	}

	/// <summary>
	/// Server identifiers returned by playerId and mechId.
	/// </summary>
	[Serializable]
	public class ServerCfg
	{
		public string playerId;
		public string mechId;
	}
}
