/*
 * Adds a timed lock-on state machine on top of LockTargetController, with the states Disabled,
 * Unlocked, Locking and Locked. Locking is switched on by a reference count of
 * RequireTargetLocking and UnrequireTargetLocking calls, which starts at one when the config
 * enables it by default. Each detection pass moves Unlocked to Locking when the target is within
 * maxTargetLockDistance and Locking to Locked once targetLockTime has elapsed. It drops back to
 * Unlocked when the target leaves that range or is lost. Every state change goes through the
 * targetLockState setter, which stamps the lock deadline and raises TargetLockStateChangedEvent.
 */
using System;
using UnityEngine;

namespace Game.Weapon
{
	public class LockableTargetController : LockTargetController, ITargetLocking
	{
		private TargetLockState _targetLockState;

		/// <summary>
		/// Number of outstanding RequireTargetLocking calls; locking is enabled while it is above
		/// zero.
		/// </summary>
		private Int32 _enableCount;

		public System.Single targetLockTime
		{
			get;
			set;
		}

		/// <summary>
		/// Game time at which Locking becomes Locked, set when Locking is entered.
		/// </summary>
		public System.Single targetLockedTime
		{
			get;
			private set;
		}

		public System.Single maxTargetLockDistance
		{
			get;
			set;
		}

		public LockableTargetController(LockableTargetController.Config config) : base(config)
		{
			this.targetLockTime = config.targetLockTime;
			this.maxTargetLockDistance = config.maxTargetLockDistance;
			if (config.isTargetLockingEnabledByDefault)
			{
				this._enableCount = 1;
				this._targetLockState = TargetLockState.Unlocked;
			}
		}

		public TargetLockState targetLockState
		{
			get
			{
				return this._targetLockState;
			}
			set
			{
				TargetLockState previousState = this._targetLockState;
				this._targetLockState = value;
				// Example: a targetLockTime of 1.5 entered at time 10 sets the deadline to 11.5.
				// The event fires even when the new value equals the old one.
				if (value == TargetLockState.Locking)
				{
					this.targetLockedTime = Time.time + this.targetLockTime;
				}
				if (this.TargetLockStateChangedEvent != null)
				{
					this.TargetLockStateChangedEvent(value, previousState, this);
				}
			}
		}

		public bool isLockingEnabled
		{
			get
			{
				return 0 < this._enableCount;
			}
		}

		public event Action<TargetLockState, TargetLockState, ITargetLocking> TargetLockStateChangedEvent;

		protected override void SetNewTarget(IAimTarget newTarget)
		{
			base.SetNewTarget(newTarget);
			// Any state numerically above Unlocked falls back to Unlocked once the base class
			// leaves no target.
			if (this.targetLockState > TargetLockState.Unlocked && this.target == null)
			{
				this.targetLockState = TargetLockState.Unlocked;
			}
		}

		protected override void DetectAimTarget()
		{
			base.DetectAimTarget();
			if (this.targetLockState != TargetLockState.Disabled && this.target != null)
			{
				// Leaving the lock distance resets progress, so re-entering range restarts the
				// full lock timer.
				if (this.distanceToTarget <= this.maxTargetLockDistance)
				{
					if (this.targetLockState != TargetLockState.Unlocked)
					{
						if (this.targetLockState == TargetLockState.Locking && this.targetLockedTime <= Time.time)
						{
							this.targetLockState = TargetLockState.Locked;
						}
					}
					else
					{
						this.targetLockState = TargetLockState.Locking;
					}
				}
				else if (this.targetLockState != TargetLockState.Unlocked)
				{
					this.targetLockState = TargetLockState.Unlocked;
				}
			}
		}

		public void RequireTargetLocking()
		{
			this._enableCount++;
			// Only the first requirement moves the state from Disabled to Unlocked; nested calls
			// just count.
			if (this._enableCount == 1)
			{
				this.targetLockState = TargetLockState.Unlocked;
			}
		}

		public void UnrequireTargetLocking()
		{
			this._enableCount--;
			// The count is clamped at zero so extra calls cannot push it negative, and the state
			// is disabled once no requirement remains.
			if (this._enableCount <= 0)
			{
				this._enableCount = 0;
				if (this.targetLockState != TargetLockState.Disabled)
				{
					this.targetLockState = TargetLockState.Disabled;
				}
			}
		}

		[Serializable]
		public class Config : TargetController.Config
		{
			public Boolean isTargetLockingEnabledByDefault;

			public Single targetLockTime;

			public Single maxTargetLockDistance;

			public Config()
			{
			}
		}
	}
}
