/*
 * Picks an aim target for an actor and answers distance and direction queries about it. A
 * coroutine started on activation calls DetectAimTarget at a fixed interval. Each pass scans
 * members of every other team and scores them with TestTarget against the aiming controller's
 * current direction, a cone and a maximum range; a change of target fires TargetChangedEvent. Base
 * distance and direction are cached once per frame and shared by distanceToTarget,
 * GetBaseTargetParameters and the lead-adjusting CalculateTargetParameters. Equipment events keep
 * maxWeaponDistance at the longest weapon range and keep a per-slot bit mask of firing weapons,
 * which lets detection hold a well-aligned target while shooting.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Game.Common;
using Game.Actor;
using Game.AnimActor;
using Game.Team;
using Game.Damage;
using Game.Equipment;

namespace Game.Weapon
{
	public class TargetController : ActorComponent, ITargetController, ITargetDetectionAngleSettings, IAimingControllerDependent
	{
		/// <summary>
		/// Upper bound of the TestTarget score (distance minus rough dot) for the green zone: a
		/// target scoring below it is nearly in line with the aim direction.
		/// </summary>
		protected float _greenZoneThreshold = 1.5f;
		public float greenZoneThreshold { get { return _greenZoneThreshold; } }

		[Serializable]
		public class Config
		{
			/// <summary>
			/// Seconds between detection passes; it is also the divisor for targetRenewInterval in
			/// the constructor.
			/// </summary>
			public float targetDetectionInterval = 0.25f;
			/// <summary>
			/// The constructor turns this into a whole number of detection intervals between full
			/// rescans.
			/// </summary>
			public float targetRenewInterval = 0.7f;
			/// <summary>
			/// Largest angle in degrees between the aim direction and a target that detection
			/// accepts; only its cosine is kept.
			/// </summary>
			public float targetDetectionHorizontalAngle;
			public float targetDetectionVerticalAngle;
			/// <summary>
			/// float.MaxValue squares to infinity in the maxDetectDistance setter, so by default
			/// the range check rejects nothing.
			/// </summary>
			public float maxDetectDistance = float.MaxValue;
			public Transform originTransform;
			public bool isDetectTargetEnabled = true;
		}

		/// <summary>
		/// Example: interval 0.25 and renew 0.7 give RoundToInt(2.8) = 3 waits between full
		/// rescans. The horizontal cosine is set before the vertical one because the vertical
		/// setter divides by the stored horizontal cosine.
		/// </summary>
		public TargetController(Config config)
		{
			originTransform = config.originTransform;
			_targetDetectionIntervalInstruction = new WaitForSeconds(config.targetDetectionInterval);
			_renewTargetSkipCount = Mathf.RoundToInt(config.targetRenewInterval / config.targetDetectionInterval);
			_isDetectTargetEnabled = config.isDetectTargetEnabled;
			cosTargetDetectionHorizontalAngle = Mathf.Cos(config.targetDetectionHorizontalAngle * Mathf.Deg2Rad);
			cosTargetDetectionVerticalAngle = Mathf.Cos(config.targetDetectionVerticalAngle * Mathf.Deg2Rad);
			maxDetectDistance = config.maxDetectDistance;
			// weapon max range must not be higher than detection distance
			maxWeaponDistance = config.maxDetectDistance;
		}

		/// <summary>
		/// Cached originTransform.position, refreshed lazily whenever the transform's hasChanged
		/// flag is set.
		/// </summary>
		private Vector3 _originPosition;
		protected IAimTarget _target;

		public IAimTarget target
		{
			get { return _target; }
			// Assigning the current target again does nothing, so no event is raised.
			set { if (value != _target) { SetNewTarget(value); } }
		}

		/// <summary>
		/// Moves the destruction subscription from the old target to the new one, so a destroyed
		/// target clears itself through AimTargetDestructed. Caches the new target's Rigidbody for
		/// lead and raises TargetChangedEvent even when the new target is null.
		/// </summary>
		protected virtual void SetNewTarget(IAimTarget newTarget)
		{
			// clear old target
			var damageController = Iface.FindIface<IDamageController>(_target);
			if (damageController != null)
			{
				damageController.DestructedEvent -= AimTargetDestructed;
			}

			// Cleared first so a target without IPhysical keeps no Rigidbody from the previous
			// target.
			_targetRigidbody = null;
			_target = newTarget;
			if (newTarget != null)
			{
				// attach new target
				damageController = Iface.FindIface<IDamageController>(newTarget);
				if (damageController != null)
				{
					damageController.DestructedEvent += AimTargetDestructed;
				}
				var rigidbodyHolder = newTarget as IPhysical;
				if (rigidbodyHolder != null)
				{
					_targetRigidbody = rigidbodyHolder.rigidbody;
				}
			}
			if (TargetChangedEvent != null)
			{
				TargetChangedEvent(newTarget);
			}
		}
		public event Action<IAimTarget> TargetChangedEvent;

		/// <summary>
		/// Enabling starts the coroutine only while the actor is Active; otherwise OnActorActivate
		/// starts it later. Disabling only clears the active flag, so the running coroutine
		/// finishes its current wait cycle before it exits.
		/// </summary>
		public bool isDetectTargetEnabled
		{
			get { return _isDetectTargetEnabled; }
			set
			{
				if (value)
				{
					if (!_isDetectTargetEnabled && actor.actorState == ActorState.Active)
					{
						StartTargetDetection();
					}
				}
				else if (_isDetectTargetEnabled)
				{
					StopTargetDetection();
				}
				_isDetectTargetEnabled = value;
			}
		}

		/// <summary>
		/// Frame of the last CalculateBaseTargetParameters call; the accessors below recompute at
		/// most once per frame and share the cached values.
		/// </summary>
		private int _baseTargetParamsCalculationFrame;

		public float distanceToTarget
		{
			get
			{
				int frameCount = Time.frameCount;
				if (_baseTargetParamsCalculationFrame != frameCount)
				{
					_baseTargetParamsCalculationFrame = frameCount;
					CalculateBaseTargetParameters();
				}
				return _distanceToTarget;
			}
		}

		public float GetBaseTargetParameters(out Vector3 directionToTarget)
		{
			int frameCount = Time.frameCount;
			if (_baseTargetParamsCalculationFrame != frameCount)
			{
				_baseTargetParamsCalculationFrame = frameCount;
				CalculateBaseTargetParameters();
			}
			directionToTarget = _directionToTarget;
			return _distanceToTarget;
		}

		/// <summary>
		/// Adds lead for a target with a Rigidbody by shifting the aim point by velocity times
		/// flight time (distance * invProjectileSpeed). Example: distance 20 and projectile speed
		/// 40 give 0.5 s, so a velocity of (4,0,0) shifts the aim by (2,0,0); the returned distance
		/// is to the shifted point.
		/// </summary>
		public float CalculateTargetParameters(float invProjectileSpeed, out Vector3 direction)
		{
			int frameCount = Time.frameCount;
			if (_baseTargetParamsCalculationFrame != frameCount)
			{
				_baseTargetParamsCalculationFrame = frameCount;
				CalculateBaseTargetParameters();
			}
			// ReferenceEquals bypasses UnityEngine.Object's == overload, so only a real null
			// reference skips the lead.
			if (!ReferenceEquals(_targetRigidbody, null))
			{
				direction = _vectorToTarget + _targetRigidbody.velocity * (_distanceToTarget * invProjectileSpeed);
				float d = direction.magnitude;
				direction /= d;
				return d;
			}
			else
			{
				direction = _directionToTarget;
				return _distanceToTarget;
			}
		}

		/// <summary>
		/// Same lead calculation, measured from a caller-given position instead of the cached
		/// origin; the per-frame cache is neither read nor written.
		/// </summary>
		public float CalculateTargetParameters(float invProjectileSpeed, Vector3 position, out Vector3 direction)
		{
			var vectorToTarget = target != null ?
				target.aimPoint - position :
				position;
			float distanceToTarget = vectorToTarget.magnitude;

			if (0f < invProjectileSpeed)
			{
				var targetRigidbodyHolder = target as IPhysical;
				if (targetRigidbodyHolder != null)
				{
					vectorToTarget += targetRigidbodyHolder.rigidbody.velocity * (distanceToTarget * invProjectileSpeed);
					distanceToTarget = vectorToTarget.magnitude;
				}
			}
			direction = vectorToTarget / distanceToTarget;
			return distanceToTarget;
		}

		/// <summary>
		/// Computes lead for any given target rather than the current one, measured from the
		/// origin; the cached fields are not touched.
		/// </summary>
		public float CalculateTargetParameters(IAimTarget target, float invProjectileSpeed, out Vector3 direction)
		{
			Vector3 vectorToTarget;
			CalculateVectorToTarget(target, out vectorToTarget);
			float distanceToTarget = vectorToTarget.magnitude;

			if (0f < invProjectileSpeed)
			{
				var targetRigidbodyHolder = target as IPhysical;
				if (targetRigidbodyHolder != null)
				{
					vectorToTarget += targetRigidbodyHolder.rigidbody.velocity * (distanceToTarget * invProjectileSpeed);
					distanceToTarget = vectorToTarget.magnitude;
				}
			}
			direction = vectorToTarget / distanceToTarget;
			return distanceToTarget;
		}

		private void CalculateBaseTargetParameters()
		{
			CalculateVectorToTarget(_target, out _vectorToTarget);
			_distanceToTarget = _vectorToTarget.magnitude;
			_directionToTarget = _vectorToTarget / _distanceToTarget;
		}

		/// <summary>
		/// Refreshes the cached origin first if the origin transform moved, then measures to the
		/// aim point when the target is a Game.Actor.Actor.
		/// </summary>
		private void CalculateVectorToTarget(IAimTarget target, out Vector3 vectorToTarget)
		{
			if (originTransform.hasChanged)
			{
				UpdateOriginPosition();
			}
			if (target as Game.Actor.Actor != null)
			{
				vectorToTarget = target.aimPoint - _originPosition;
			}
			else
			{
				vectorToTarget = _originPosition;
			}
		}

		private Vector3 _vectorToTarget;
		/// <summary>
		/// Squared distance written by TestTarget, with the vertical component scaled by
		/// _targetDetectionVerticalScale.
		/// </summary>
		private float _sqDistanceToTarget;
		private float _distanceToTarget;
		private Vector3 _directionToTarget;

		/// <summary>
		/// The current target is tested first so it becomes the baseline that others must beat. The
		/// loop then follows the team ring from sourceTeam.next until it comes back to the actor's
		/// own team, testing every member of each team it passes.
		/// </summary>
		protected virtual void DetectAimTarget()
		{
			// get team
			var sourceTeam = (actor as ITeamMember).Team;
			if (sourceTeam == null)
			{
				return;
			}

			if (originTransform.hasChanged)
			{
				UpdateOriginPosition();
			}

			IAimTarget nextTarget = null;

			// A score of 0 and a distance of float.MaxValue make the first candidate that passes
			// the range and cone tests win unconditionally in TestTarget.
			float valueToCompare = 0f;
			float distanceToCompare = float.MaxValue;

			// test current target
			if (target != null && TestTarget(target, null, ref valueToCompare, ref distanceToCompare))
			{
				nextTarget = target;
				// While any weapon slot is firing and the current target is inside the green zone,
				// the rest of the scan is skipped.
				if (KeepCurrentTarget(valueToCompare))
				{
					return;
				}
			}

			// attempt detect nearest target
			for (var t = sourceTeam.next; t != sourceTeam; t = t.next)
			{
				ReadOnlyCollection<ITeamMember> members = t.Members;
				for (int i = 0; i < members.Count; ++i)
				{
					var candidate = members[i] as IAimTarget;
					if (candidate != nextTarget && candidate != null && TestTarget(candidate, nextTarget, ref valueToCompare, ref distanceToCompare))
					{
						nextTarget = candidate;
					}
				}
			}

			if (nextTarget != target)
			{
				// new base target params will be calculated later, 
				// but we also need actual vector to Y axis of target and base params
				_baseTargetParamsCalculationFrame = Time.frameCount;
				_sqDistanceToTarget += _vectorToTarget.y * _vectorToTarget.y;
				_distanceToTarget = Mathf.Sqrt(_sqDistanceToTarget);
				_directionToTarget = _vectorToTarget / _distanceToTarget;
				SetNewTarget(nextTarget);
			}
		}

		/// <summary>
		/// Returns true when the target passes the range and cone tests and beats the best
		/// candidate so far, which is given by the two ref values. On success both refs are updated
		/// and _vectorToTarget and _sqDistanceToTarget are overwritten. Ranking: a green-zone
		/// candidate replaces a best candidate outside the zone regardless of distance, a candidate
		/// outside the zone never replaces a green-zone best, and otherwise the nearer candidate
		/// wins.
		/// </summary>
		public bool TestTarget(IAimTarget target, IAimTarget currTarget, ref float currValueToComapre, ref float currDistanceToCompare, bool greenZoneOnly = false)
		{
			if (target == null || (target != null && !target.canBeAimed())) return false;
			// If the current best can no longer be aimed at, every candidate is rejected.
			if (currTarget != null && !currTarget.canBeAimed()) return false;

			var aimPoint = target.aimPoint;
			// vector from tower origin to aim target
			var vectorToTarget = aimPoint - _originPosition;
			// scale of vector scaled by Y axis
			var verticalScale = vectorToTarget.y * _targetDetectionVerticalScale;
			// squared distance to target
			float sqDistance = vectorToTarget.x * vectorToTarget.x + verticalScale * verticalScale + vectorToTarget.z * vectorToTarget.z;
			// Comparing squared values rejects far targets without a square root.
			if (_sqrMaxDetectDistance < sqDistance)
			{
				return false;
			}
			// estimated dot product of vectorToTarget and direction from tower origin to target like dot product of normal vectors
			var verticalDirection = aimingController.currentDirection;
			var roughDirectionDot = vectorToTarget.x * verticalDirection.x + verticalScale * verticalDirection.y * _targetDetectionVerticalScale + vectorToTarget.z * verticalDirection.z;
			// The threshold is 0 for cones up to 90 degrees, so anything behind the aim direction
			// is dropped before the square root; wider cones disable this test.
			if (roughDirectionDot < _roughDirectionDotThreshold)
			{
				return false;
			}
			float distance = Mathf.Sqrt(sqDistance);
			// Cone test in the form dot >= cos(angle) * distance, which avoids dividing by the
			// distance.
			if (roughDirectionDot < _cosTargetDetectionAngle * distance)
			{
				return false;
			}

			// find nearest target into angle and exact detection area
			float dotProduct = distance - roughDirectionDot;
			if (dotProduct < _greenZoneThreshold && currValueToComapre > _greenZoneThreshold)
			{
				// new target in exact detection zone - rewrite distance
			}
			else if (dotProduct > _greenZoneThreshold && currValueToComapre > 0f && currValueToComapre <= _greenZoneThreshold)
			{
				// current target in exact detection zone, new target outside it - drop new target
				return false;
			}
			else if (distance >= currDistanceToCompare)
			{
				return false;
			}
			_vectorToTarget = vectorToTarget;
			_sqDistanceToTarget = sqDistance;
			currValueToComapre = dotProduct;
			currDistanceToCompare = distance;
			return true;
		}

		/// <summary>
		/// Holds the target only when its score is inside the green zone and at least one slot bit
		/// in _isWeaponShooting is set.
		/// </summary>
		private bool KeepCurrentTarget(float currValueToCompare)
		{
			return currValueToCompare < _greenZoneThreshold && _isWeaponShooting != 0;
		}

		// target detection
		private int _targetDetectionSkipCounter;
		private int _renewTargetSkipCount;
		private Rigidbody _targetRigidbody;
		/// <summary>
		/// One WaitForSeconds instance reused by every wait in the coroutine.
		/// </summary>
		private YieldInstruction _targetDetectionIntervalInstruction;
		/// <summary>
		/// Ratio of the vertical to the horizontal cone cosine; TestTarget multiplies vertical
		/// offsets by it in both its distance and its dot product.
		/// </summary>
		private float _targetDetectionVerticalScale;
		private float _cosTargetDetectionAngle;
		private float _roughDirectionDotThreshold;

		private bool _isDetectTargetEnabled;
		/// <summary>
		/// The first flag asks the coroutine to keep looping; the second reports whether a
		/// coroutine is alive, so StartTargetDetection never starts a second one.
		/// </summary>
		private bool _isTargetDetectionActive;
		private bool _isTargetDetectionCoroutineRunning;
		private float _cosTargetDetectionVerticalAngle;

		private float _maxDetectDistance;
		private float _sqrMaxDetectDistance;
		private float _maxWeaponDistance;

		/// <summary>
		/// Bit mask of firing slots: bit 1 &lt;&lt; slotIndex is set while that slot's weapon has
		/// scheduled shots and is not reloading. Example: slots 0 and 2 firing give 5.
		/// </summary>
		private int _isWeaponShooting;
		/// <summary>
		/// Weapons subscribed per slot, kept so their handlers can be removed when that slot's
		/// equipment changes.
		/// </summary>
		private readonly Dictionary<int, List<IShootingWeapon>> _slotWeapons = new Dictionary<int, List<IShootingWeapon>>();

		/// <summary>
		/// Goes through the target setter, which removes the subscription and fires
		/// TargetChangedEvent with null.
		/// </summary>
		private void AimTargetDestructed(IDamageController damageController, DamageInfo damageInfo)
		{
			target = null;
		}

		/// <summary>
		/// If a coroutine is still alive after a stop, setting the flag again keeps it looping.
		/// </summary>
		private void StartTargetDetection()
		{
			_isTargetDetectionActive = true;
			if (!_isTargetDetectionCoroutineRunning)
			{
				(actor as MonoBehaviour).StartCoroutine(TargetDetectionCoroutine());
			}
		}

		private void StopTargetDetection()
		{
			_isTargetDetectionActive = false;
		}

		/// <summary>
		/// Each outer pass detects once, then waits up to _renewTargetSkipCount intervals: a count
		/// of 3 gives three waits, and counts of 0 or 1 give one wait. Losing the target cuts the
		/// wait short so the next pass searches at once.
		/// </summary>
		private IEnumerator TargetDetectionCoroutine()
		{
			_isTargetDetectionCoroutineRunning = true;
			do
			{
				DetectAimTarget();
				_targetDetectionSkipCounter = _renewTargetSkipCount;
				do
				{
					yield return _targetDetectionIntervalInstruction;
					if (target == null)
					{
						// Target was lost, doing re-detection immediately
						break;
					}
				}
				while (0 < --_targetDetectionSkipCounter);
			}
			while (_isTargetDetectionActive);
			_isTargetDetectionCoroutineRunning = false;
		}

		public float maxDetectDistance
		{
			get { return _maxDetectDistance; }
			set
			{
				_sqrMaxDetectDistance = value * value;
				_maxDetectDistance = value;
			}
		}

		public float maxWeaponDistance
		{
			get { return _maxWeaponDistance; }
			set { _maxWeaponDistance = value; }
		}

		/// <summary>
		/// Subscribes to equipment changes, then recomputes maxWeaponDistance and hooks the weapons
		/// in every slot.
		/// </summary>
		protected void AttachToEquipment()
		{
			var slotCollection = Iface.FindIface<IEquipmentSlotCollection>(actor);
			slotCollection.EquipmentChangedEvent += OnEquipmentChangedEvent;

			UpdateMaxWeaponRange(slotCollection);
			SubscribeToWeapons(slotCollection);
		}

		/// <summary>
		/// Reverses AttachToEquipment and resets maxWeaponDistance to the detection distance.
		/// </summary>
		protected void DeattachFromEquipment()
		{
			var slotCollection = Iface.FindIface<IEquipmentSlotCollection>(actor);
			slotCollection.EquipmentChangedEvent -= OnEquipmentChangedEvent;
			maxWeaponDistance = maxDetectDistance;

			UnsubscribeFromWeapons(slotCollection);
		}

		/// <summary>
		/// The result is the largest maxRange among IShootingWeapon components of equipped items,
		/// or 0 when no such weapon is equipped.
		/// </summary>
		protected void UpdateMaxWeaponRange(IEquipmentSlotCollection slotCollection)
		{
			maxWeaponDistance = 0f;
			for (int i = 0; i < slotCollection.count; ++i)
			{
				// search UpdatableShootingWeapon
				IEquipment eq = slotCollection[i].equipment;
				if (eq == null)
				{
					continue;
				}

				var components = eq.components;
				for (int j = 0; j < components.count; ++j)
				{
					if (components[j] == null || !(components[j] is IShootingWeapon))
					{
						continue;
					}
					var weapon = components[j] as IShootingWeapon;
					if (maxWeaponDistance < weapon.maxRange)
					{
						maxWeaponDistance = weapon.maxRange;
					}
				}
			}
		}

		private void OnShootingStateChanged(int scheduledShotCount, bool changedByShot, IShootingWeapon weapon)
		{
			// The slot index is read through a cast to ShootingWeapon.
			int index = 1 << (weapon as ShootingWeapon).Equipment.slotIndex;
			if (scheduledShotCount > 0)
			{
				_isWeaponShooting |= index;
			}
			else
			{
				_isWeaponShooting &= ~index;
			}
		}

		/// <summary>
		/// Reloading clears the slot's bit; when reloading ends, the bit returns only if shots are
		/// still scheduled.
		/// </summary>
		private void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
		{
			int index = 1 << (weapon as ShootingWeapon).Equipment.slotIndex;
			if (isReloading)
			{
				_isWeaponShooting &= ~index;
			}
			else if (weapon.scheduledShotCount > 0)
			{
				_isWeaponShooting |= index;
			}
		}

		/// <summary>
		/// Only the changed slot is resubscribed, but the range is recomputed across all slots.
		/// </summary>
		protected void OnEquipmentChangedEvent(Game.Common.CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot)
		{
			var slotCollection = Iface.FindIface<IEquipmentSlotCollection>(actor);
			UpdateMaxWeaponRange(slotCollection);
			SubscribeToWeapon(slot);
		}

		/// <summary>
		/// Clears the slot's firing bit and unsubscribes the weapons recorded for that slot, which
		/// may belong to equipment that was just removed. It then subscribes to the IShootingWeapon
		/// components of whatever the slot now holds.
		/// </summary>
		private void SubscribeToWeapon(IEquipmentSlot slot)
		{
			_isWeaponShooting &= ~(1 << slot.slotIndex);
			List<IShootingWeapon> slotWeapons;
			if (!_slotWeapons.TryGetValue(slot.slotIndex, out slotWeapons))
			{
				slotWeapons = new List<IShootingWeapon>();
				_slotWeapons[slot.slotIndex] = slotWeapons;
			}
			for (int k = 0; k < slotWeapons.Count; ++k)
			{
				slotWeapons[k].ShootingStateChangedEvent -= OnShootingStateChanged;
				slotWeapons[k].ReloadingEvent -= OnReloading;
			}
			slotWeapons.Clear();
			if (slot.equipment == null)
			{
				return;
			}

			var components = slot.equipment.components;
			for (int j = 0; j < components.count; ++j)
			{
				var weapon = components[j] as IShootingWeapon;
				if (weapon != null)
				{
					weapon.ShootingStateChangedEvent += OnShootingStateChanged;
					weapon.ReloadingEvent += OnReloading;
					slotWeapons.Add(weapon);
				}
			}
		}

		private void SubscribeToWeapons(IEquipmentSlotCollection slotCollection)
		{
			_isWeaponShooting = 0;
			for (int i = 0; i < slotCollection.count; ++i)
			{
				SubscribeToWeapon(slotCollection[i]);
			}
		}

		/// <summary>
		/// Unsubscribes only weapons of items equipped now; each slot's _slotWeapons list is
		/// emptied by that slot's next SubscribeToWeapon.
		/// </summary>
		private void UnsubscribeFromWeapons(IEquipmentSlotCollection slotCollection)
		{
			for (int i = 0; i < slotCollection.count; ++i)
			{
				var slot = slotCollection[i];
				if (slot.equipment == null) continue;

				var components = slot.equipment.components;
				for (int j = 0; j < components.count; ++j)
				{
					var weapon = components[j] as IShootingWeapon;
					if (weapon != null)
					{
						weapon.ShootingStateChangedEvent -= OnShootingStateChanged;
						weapon.ReloadingEvent -= OnReloading;
					}
				}
			}
		}

		/// <summary>
		/// Reads the cached distance without refreshing it.
		/// </summary>
		public bool isTargetInWeaponRange { get { return _distanceToTarget <= maxWeaponDistance; } }

		public float cosTargetDetectionAngle { get { return _cosTargetDetectionAngle; } }

		/// <summary>
		/// Setting this recomputes the vertical scale and picks the rough dot threshold: 0 when the
		/// cosine is nonnegative, and float.MinValue for cones wider than 90 degrees.
		/// </summary>
		public float cosTargetDetectionHorizontalAngle
		{
			get { return _cosTargetDetectionAngle; }
			set
			{
				_cosTargetDetectionAngle = value;
				_targetDetectionVerticalScale = _cosTargetDetectionVerticalAngle / _cosTargetDetectionAngle;
				_roughDirectionDotThreshold = _cosTargetDetectionAngle < 0f ? float.MinValue : 0f;
			}
		}

		public float cosTargetDetectionVerticalAngle
		{
			get { return _cosTargetDetectionVerticalAngle; }
			set
			{
				_cosTargetDetectionVerticalAngle = value;
				_targetDetectionVerticalScale = _cosTargetDetectionVerticalAngle / _cosTargetDetectionAngle;
			}
		}

		public IAimingController aimingController { get; set; }

		public Transform originTransform { get; set; }
		public Vector3 originPosition
		{
			get
			{
				if (originTransform.hasChanged)
				{
					UpdateOriginPosition();
				}
				return _originPosition;
			}
		}

		/// <summary>
		/// Clearing hasChanged here makes the next refresh wait until the transform moves again.
		/// </summary>
		private void UpdateOriginPosition()
		{
			originTransform.hasChanged = false;
			_originPosition = originTransform.position;
		}

		protected override void AddComponent(IActor actor)
		{
			base.AddComponent(actor);
			// Without a configured origin, the actor's root transform is used.
			if (originTransform == null)
			{
				originTransform = actor.root;
			}
		}

		protected override void RemoveComponent()
		{
			Deactivate();
			base.RemoveComponent();
		}

		public override void OnActorStart()
		{
			if (aimingController == null)
			{
				// Only one aiming controller on actor. Otherwise some of derived classes need to override this method and ensure valid setup
				aimingController = Iface.FindIface<IAimingController>(actor);
			}
		}

		public override void OnActorActivate()
		{
			if (_isDetectTargetEnabled)
			{
				StartTargetDetection();
			}
			AttachToEquipment();
		}

		public override void OnActorDeactivate()
		{
			Deactivate();
			DeattachFromEquipment();
		}

		/// <summary>
		/// Setting target to null raises TargetChangedEvent with null before detection stops.
		/// </summary>
		protected virtual void Deactivate()
		{
			target = null;
			StopTargetDetection();
		}
	}
}
