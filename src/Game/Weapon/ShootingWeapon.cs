/*
 * A weapon base that turns a scheduled shot count into shots paced by a minimum interval, spends
 * ammo on each shot and refills it over time. Setting scheduledShotCount above zero takes an
 * update reference through RequireUpdate. The subclass's StartUpdate then drives DoUpdate, which
 * calls TryShot until the count is spent and the reference is dropped. Shooting locks are counted
 * and park _nextShotMinTime at float.MaxValue, and a reload can hold one of them. Ammo refills in
 * steps in ReloadingCoroutine toward ammoAfterReloadComplete.
 */
using System.Collections;
using BattleMechs.Client.Message.balance;
using Game.Equipment;
using Game.Secure;
using UnityEngine;

namespace Game.Weapon {
	/// <summary>
	/// Listeners set cancel to true to stop the shot before any ammo is spent or the next shot time
	/// is moved.
	/// </summary>
	public delegate void WillShotDelegate (ref bool cancel, IShootingWeapon weapon);

	/// <summary>
	/// Pairs the number of shots still to fire with the server time stamp stored alongside the
	/// schedule.
	/// </summary>
	public struct Shots {
		public int count;
		public int serverShotTime;
		public Shots(int count, int serverShotTime) {
			this.count = count;
			this.serverShotTime = serverShotTime;
		}
	}

	public abstract class ShootingWeapon : Weapon, IShootingWeapon, IEquipmentComponent {
		/// <summary>
		/// Thresholds are stored raised by this amount, so ammo &lt;= threshold still holds when
		/// repeated float subtraction leaves ammo a hair above the configured value.
		/// </summary>
		private const float AmmoPrecision = .001f;
		protected Vector3 lastShotPosition;
		protected Vector3 lastShotDirection;
		private Shots _scheduledShotCount;
		protected float _nextShotMinTime;
		private float _savedNextShotMinTime;
		private int _updateRequireCount;
		private int _shootingLockCount;
		private bool _isShootingLockedByReload;
		[SerializeField]
		protected float _shotInterval;
		[SerializeField]
		protected float _ammoConsumptionPerShot;
		[SerializeField]
		private float _ammoCapacity;
		[SerializeField]
		private float _autoReloadAmmoThreshold;
		[SerializeField]
		private float _lowAmmoThreshold;
		private YieldInstruction _reloadIntervalInstruction;
		/// <summary>
		/// Zero means no ReloadingCoroutine is running. Otherwise it is the coroutine's start time
		/// plus one reload interval, used as the earliest reload end.
		/// </summary>
		private float _nextReloadTime;
		[SerializeField]
		private float _reloadInterval;
		[SerializeField]
		private float _reloadAmmoPerInterval;
		[SerializeField]
		private bool _isReloadLockShooting;
		[SerializeField]
		private float _maxRange;
		[SerializeField]
		private float _delayReloadingStartTime;
		private SecureFloat _ammo = new SecureFloat();
		[SerializeField]
		private int _shotCounterIncrement = 1;

		public virtual float shotInterval {
			get {
				return _shotInterval;
			}
			set {
				_shotInterval = value;
			}
		}

		public float nextShotMinTime {
			get {
				return _nextShotMinTime;
			}
			// While locked, the value goes into the saved slot, so the lock's float.MaxValue stays
			// in place and the new time applies on unlock.
			set {
				if (0 < shootingLockCount) {
					_savedNextShotMinTime = value;
				} else {
					_nextShotMinTime = value;
				}
			}
		}

		public int shotCounter { get; set; }

		public int shotCounterIncrement {
			get {
				return _shotCounterIncrement;
			}
			set {
				_shotCounterIncrement = value;
			}
		}

		public void GetLastShotMetrics (out Vector3 shotPosition, out Vector3 shotDirection) {
			shotPosition = lastShotPosition;
			shotDirection = lastShotDirection;
		}

		public event WillShotDelegate WillShotEvent;
		public event System.Action<IShootingWeapon> DidShotEvent;

		/// <summary>
		/// The checks run in order: enough ammo, then the interval has elapsed (which also blocks
		/// while locked), then the listener veto. Only after all three is the next shot time set.
		/// </summary>
		protected virtual void TryShot () {
			if (ammo < _ammoConsumptionPerShot) {
				return;
			}

			if (Time.time < _nextShotMinTime) {
				return;
			}

			if (WillShotEvent != null) {
				var cancel = false;
				WillShotEvent(ref cancel, this);
				if (cancel) {
					return;
				}
			}

			_nextShotMinTime = Time.time + shotInterval;
			PrepareShotMetrics();
			MakeShot();
		}

		protected virtual void PrepareShotMetrics () {
			lastShotPosition = transform.position;
			lastShotDirection = transform.forward;
		}

		/// <summary>
		/// Spends ammo and scheduled shots. With _shotCounterIncrement 2 and three shots scheduled,
		/// the count goes 3, 1, -1, and the overshoot is clamped to 0 before the update reference
		/// is released.
		/// </summary>
		protected virtual void MakeShot () {
			ammo -= _ammoConsumptionPerShot;
			shotCounter += _shotCounterIncrement;
			_scheduledShotCount.count -= _shotCounterIncrement;

			if (_scheduledShotCount.count <= 0) {
				_scheduledShotCount.count = 0;
				UnrequireUpdate();

				if (null != ShootingStateChangedEvent) {
					// The true flag marks a schedule that ran out by firing; SetScheduledShotCount
					// passes false.
					ShootingStateChangedEvent(
						_scheduledShotCount.count, true, this);
				}
			}

			if (DidShotEvent != null) {
				DidShotEvent(this);
			}

			if (!isReloading && ammo <= _autoReloadAmmoThreshold) {
				Reload();
			}

			if (LowAmmoEvent != null && ammo <= _lowAmmoThreshold) {
				LowAmmoEvent(this);
			}
		}

		public int shootingLockCount {
			get {
				return _shootingLockCount;
			}
		}

		/// <summary>
		/// Only the first of nested locks parks the shot time and fires the event. Each
		/// LockShooting needs a matching UnlockShooting.
		/// </summary>
		public void LockShooting () {
			if (++_shootingLockCount == 1) {
				_savedNextShotMinTime = _nextShotMinTime;
				_nextShotMinTime = float.MaxValue;

				if (null != LockShootingEvent) {
					LockShootingEvent(true, this);
				}
			}
		}

		public void UnlockShooting () {
			if (--_shootingLockCount == 0) {
				var time = Time.time;
				// A saved time already in the past is replaced by the current time, so TryShot can
				// fire on the next update.
				if (_savedNextShotMinTime < time) {
					_nextShotMinTime = time;
				} else {
					_nextShotMinTime = _savedNextShotMinTime;
				}

				if (null != LockShootingEvent) {
					LockShootingEvent(false, this);
				}
			}
		}

		public event System.Action<bool, IShootingWeapon> LockShootingEvent;

		public int ServerShotTime () {
			return _scheduledShotCount.serverShotTime;
		}

		public int scheduledShotCount {
			get {
				return _scheduledShotCount.count;
			}
			set {
				SetScheduledShotCount(value);
			}
		}

		protected virtual void SetScheduledShotCount (int value) {
			var serverTime = 0;

			// Without a networking peer the stamp stays 0. Milliseconds are read as unsigned and
			// divided by 1000, and the int cast drops the fraction, so 12,345,678 ms gives 12345.
			if (PhotonNetwork.networkingPeer != null)
			{
				serverTime = 
					(int)(
						(uint)PhotonNetwork.networkingPeer.ServerTimeInMilliSeconds/1000.0);
			}

			SetScheduledShotCount(value, serverTime);
		}

		/// <summary>
		/// Only changes across zero act. Going from none to some raises a past _nextShotMinTime to
		/// now and takes an update reference. Going from some to none drops that reference. Both
		/// fire the event with false, while a positive-to-positive change only stores the value.
		/// </summary>
		public virtual void SetScheduledShotCount (int value, int serverTime) {
			var oldValue = _scheduledShotCount.count;

			_scheduledShotCount.serverShotTime = serverTime;
			_scheduledShotCount.count = value;

			if (value <= 0) {
				if (0 < oldValue) {
					UnrequireUpdate();

					if (null != ShootingStateChangedEvent) {
						ShootingStateChangedEvent(
							value, false, this);
					}
				}
			} else if (oldValue <= 0) {
				var time = Time.time;
				if (_nextShotMinTime < time) {
					_nextShotMinTime = time;
				}

				RequireUpdate();

				if (null != ShootingStateChangedEvent) {
					ShootingStateChangedEvent(
						value, false, this);
				}
			}
		}

		public void UpdateShotTime (int serverTime)
		{
			_scheduledShotCount.serverShotTime = serverTime;
		}

		public event System.Action<int, bool, IShootingWeapon> ShootingStateChangedEvent;

		public float ammo {
			get {
				return _ammo.Value;
			}
			private set {
				_ammo.Value = value;
			}
		}

		public float ammoConsumptionPerShot {
			get {
				return _ammoConsumptionPerShot;
			}
			set {
				_ammoConsumptionPerShot = value;
			}
		}

		public float ammoCapacity {
			get {
				return _ammoCapacity;
			}
			set {
				_ammoCapacity = value;
			}
		}

		public bool isReloading { get; private set; }

		/// <summary>
		/// Recomputes seconds per ammo from the current _reloadAmmoPerInterval. It also rebuilds
		/// the wait used by every ReloadingCoroutine step, which includes the start delay; a
		/// running coroutine picks up the new wait on its next loop.
		/// </summary>
		public float reloadInterval {
			get {
				return _reloadInterval;
			}
			set {
				reloadDurationPerAmmo = value/_reloadAmmoPerInterval;
				_reloadInterval = value;
				_reloadIntervalInstruction =
					new WaitForSeconds(value + _delayReloadingStartTime);
			}
		}

		public float reloadAmmoPerInterval {
			get {
				return _reloadAmmoPerInterval;
			}
			set {
				// ApplyBalance sets reloadInterval first and this second, so reloadDurationPerAmmo
				// ends up derived from both new values.
				reloadDurationPerAmmo = _reloadInterval/value;
				_reloadAmmoPerInterval = value;
			}
		}

		public float reloadDurationPerAmmo { get; private set; }

		public float ammoAfterReloadComplete { get; private set; }

		public float reloadingEndTime { get; private set; }

		public bool isReloadLockShooting {
			get {
				return _isReloadLockShooting;
			}
			set {
				_isReloadLockShooting = value;
			}
		}

		public bool isShootingLockedByReload {
			get {
				return _isShootingLockedByReload;
			}
		}

		public float autoReloadAmmoThreshold {
			get {
				// The accessors subtract and add AmmoPrecision, so callers see the configured
				// value while MakeShot compares against the padded one.
				return _autoReloadAmmoThreshold - AmmoPrecision;
			}
			set {
				_autoReloadAmmoThreshold = value + AmmoPrecision;
			}
		}

		public float lowAmmoThreshold {
			get {
				return _lowAmmoThreshold - AmmoPrecision;
			}
			set {
				_lowAmmoThreshold = value + AmmoPrecision;
			}
		}

		public event System.Action<IShootingWeapon> LowAmmoEvent;

		public void Reload () {
			Reload(ammoCapacity, _isReloadLockShooting);
		}

		private IEnumerator ReloadingEventCoroutine (float waitTime) {
			yield return new WaitForSeconds(waitTime);

			if (null != ReloadingEvent) {
				ReloadingEvent(true, false, 0, this);
			}
		}

		/// <summary>
		/// During a reload, the end time shifts by the change in target ammo times seconds per
		/// ammo, and never falls before _nextReloadTime. A fresh reload measures from the current
		/// ammo: with reloadInterval 2 and reloadAmmoPerInterval 5 (0.4 s per ammo), going from 3
		/// to 10 ammo ends 2.8 s later.
		/// </summary>
		public virtual void Reload (float newAmmo, bool lockShooting) {
			if (isReloading) {
				reloadingEndTime += (newAmmo - ammoAfterReloadComplete)*reloadDurationPerAmmo;

				if (reloadingEndTime < _nextReloadTime) {
					reloadingEndTime = _nextReloadTime;
				}

				ammoAfterReloadComplete = newAmmo;

				if (lockShooting) {
					if (!_isShootingLockedByReload) {
						_isShootingLockedByReload = lockShooting;
						LockShooting();
					}
				} else if (_isShootingLockedByReload) {
					_isShootingLockedByReload = false;
					UnlockShooting();
				}
			} else {
				var time = Time.time;
				reloadingEndTime = time + (newAmmo - ammo)*reloadDurationPerAmmo;
				ammoAfterReloadComplete = newAmmo;
				isReloading = true;

				// No coroutine is running yet, so the end is pushed to at least one interval plus
				// the start delay, which is when its first refill step lands.
				if (_nextReloadTime == 0.0f) {
					time += _reloadInterval + _delayReloadingStartTime;

					if (reloadingEndTime < time) {
						reloadingEndTime = time;
					}

					StartCoroutine(ReloadingCoroutine());
				} else if (reloadingEndTime < _nextReloadTime) {
					reloadingEndTime = _nextReloadTime;
				}

				if (lockShooting) {
					if (!_isShootingLockedByReload) {
						_isShootingLockedByReload = true;
						LockShooting();
					}
				} else if (_isShootingLockedByReload) {
					_isShootingLockedByReload = false;
					UnlockShooting();
				}

				// Progress reporting starts after the start delay, and only if a listener is
				// attached at this moment.
				if (null != ReloadingEvent) {
					StartCoroutine(ReloadingEventCoroutine(_delayReloadingStartTime));
				}
			}
		}

		/// <summary>
		/// Sets ammo at once and ends any reload. Listeners see the old reloading flag and the ammo
		/// change. The reload lock is released only if no listener restarted reloading during the
		/// event.
		/// </summary>
		public void ReloadImmediate (float newAmmo) {
			var byAmmo = newAmmo - ammo;

			ammo = newAmmo;

			if (null != ReloadingEvent) {
				var oldIsReloading = isReloading;
				isReloading = false;

				ReloadingEvent(oldIsReloading, false, byAmmo, this);

				if (oldIsReloading && !isReloading && _isShootingLockedByReload) {
					
					_isShootingLockedByReload = false;
					UnlockShooting();
				}
			} else if (isReloading) {
				isReloading = false;

				if (_isShootingLockedByReload) {
					_isShootingLockedByReload = false;
					UnlockShooting();
				}
			}
		}

		public event System.Action<bool, bool, float, IShootingWeapon> ReloadingEvent;

		/// <summary>
		/// Each step adds _reloadAmmoPerInterval; once ammo is within AmmoPrecision of the target,
		/// it snaps to the target and reloading ends. With 3 ammo, 5 per step and a target of 10,
		/// the steps give 8 and then 10.
		/// </summary>
		private IEnumerator ReloadingCoroutine () {
			_nextReloadTime = Time.time + _reloadInterval;

			for (;;) {
				yield return _reloadIntervalInstruction;

				var wasReloading = isReloading;

				if (wasReloading) {
					var newValue = ammo + _reloadAmmoPerInterval;

					if (ammoAfterReloadComplete - AmmoPrecision <= newValue) {
						newValue = ammoAfterReloadComplete;
						isReloading = false;
					}

					var byAmmo = newValue - ammo;
					ammo = newValue;

					if (null != ReloadingEvent) {
						ReloadingEvent(isReloading, wasReloading, byAmmo, this);
					}

					if (!isReloading) {
						if (_isShootingLockedByReload) {
							_isShootingLockedByReload = false;
							UnlockShooting();
						}

						break;
					}
				} else {
					break;
				}
			}

			// Clearing this lets the next Reload start a new coroutine.
			_nextReloadTime = 0.0f;
		}

		public float maxRange {
			get {
				return _maxRange;
			}
		}

		/// <summary>
		/// Fills ammo to capacity, pads the serialized thresholds with AmmoPrecision, and derives
		/// reload timing the same way the setters do. It also caches the transform for the
		/// transform property.
		/// </summary>
		protected virtual void Awake () {
			_ammo.UpdateKey();
			ammo = ammoCapacity;
			_autoReloadAmmoThreshold += AmmoPrecision;
			_lowAmmoThreshold += AmmoPrecision;
			reloadDurationPerAmmo = _reloadInterval/_reloadAmmoPerInterval;
			_reloadIntervalInstruction = new WaitForSeconds(_reloadInterval + _delayReloadingStartTime);
			transform = base.transform;
		}

		protected override void RemoveComponent () {
			// Zeroing the schedule releases the update reference if shots were pending, before the
			// base removes the component.
			scheduledShotCount = 0;

			base.RemoveComponent();
		}

		public override void OnActorDeactivate () {
			base.OnActorDeactivate();
			scheduledShotCount = 0;
		}

		protected Transform transform { get; private set; }

		/// <summary>
		/// Update references are counted: StartUpdate runs on the first one, StopUpdate runs when
		/// the last is released, and the count is clamped at zero.
		/// </summary>
		protected void RequireUpdate () {
			if (_updateRequireCount++ == 0) {
				StartUpdate();
			}
		}

		protected void UnrequireUpdate () {
			if (_updateRequireCount-- == 1) {
				StopUpdate();
			}

			if (_updateRequireCount < 0) {
				_updateRequireCount = 0;
			}
		}

		public virtual void DoUpdate () {
			if (0 < _scheduledShotCount.count) {
				TryShot();
			}
		}

		protected abstract void StartUpdate ();
		protected abstract void StopUpdate ();

		public override void ApplyBalance (EquipBalance balance) {
			base.ApplyBalance(balance);
			shotInterval = (float)balance.ShotInterval;
			reloadInterval = (float)balance.ReloadInterval;
			reloadAmmoPerInterval = (float)balance.ReloadAmmo;
		}

		public IEquipment Equipment { get; set; }
	}
}
