/*
 * Gun whose shot grows with how long the charge is held. Charging starts when the scheduled shot
 * count falls below a threshold and the gun isn't reloading. A count at or above the threshold
 * releases the charge: Discharge turns elapsed time × _chargeRate into a count, clamps it to the
 * min/max range and to ammo, and hands it to the base as the scheduled shot count. MakeShot then
 * uses that count for projectiles, ammo use and the shot counter. ChargeStateChangedEvent reports
 * each start and end of a charge, and remote-controlled copies skip charging and pass counts
 * straight to the base.
 */
using Game.Common;
using Game.ActorNetwork;
using UnityEngine;

namespace Game.Weapon
{
	[AddComponentMenu("Game/Weapon/Charge Particle Gun")]
	public class ChargeParticleGun : ParticleGun, IChargeWeapon
	{
		[SerializeField] private int _minCharge = 1;
		[SerializeField] private int _maxCharge = 1;
        [SerializeField] private float _chargeRate;

		/// <summary>
		/// 10e3f is 10000, and scheduled counts at or above it release the charge.
		/// </summary>
		private const float StartChargeScheduledShotCountThreshold = 10e3f;
		private bool _isCharging;
		/// <summary>
		/// The last requested count is kept so OnShootingLock can replay it when the final lock is
		/// released.
		/// </summary>
		private int _sheduledCount;
		/// <summary>
		/// float.MaxValue means no charge is in progress, and Charge starts one only while the
		/// current time is below it.
		/// </summary>
		private float _startChargeTime;

        private IActorNetwork _actorNetwork;
        private bool _isRemoteControlled;

		public event System.Action<bool, IChargeWeapon> ChargeStateChangedEvent;

		public float chargeValue
		{
			get
			{
				// When no charge is running, the start is float.MaxValue, so time is hugely
				// negative and, with a positive rate, the charge clamps to _minCharge.
				float time = Time.time - _startChargeTime;
				float charge = time * _chargeRate;

				if (charge < _minCharge)
				{
					charge = _minCharge;
				}
				else if (_maxCharge < charge)
				{
					charge = _maxCharge;
				}
				// The ammo cap comes after the min/max clamp, so low ammo can push the result
				// below _minCharge. Example: rate 5 held 1.5 s gives 7.5, which stays 7.5 within
				// 1..20 but becomes 4 with 4 ammo.
				if (ammo < charge)
				{
					charge = ammo;
				}

				return charge;
			}
		}

		public bool isCharging { get { return _isCharging; } }

		public float minCharge
		{
			get { return _minCharge; }
		}

		public float maxCharge
		{
			get { return _maxCharge; }
		}

		protected override void Awake()
		{
			base.Awake();

			_startChargeTime = float.MaxValue;
		}

		public override void OnActorStart()
		{
			base.OnActorStart();
            _actorNetwork = Iface.FindIface<IActorNetwork>(actor);
            if (_actorNetwork != null)
		    {
		        _actorNetwork.NetRoleChangedEvent += OnNetRoleChanged;
                // Applies the current role at once, with Uninitialized as the previous role.
                OnNetRoleChanged(_actorNetwork.netRole, NetRole.Uninitialized, _actorNetwork);
            }
			ReloadingEvent += OnReloading;
			LockShootingEvent += OnShootingLock;
		}

	    protected override void OnDestroy()
	    {
			// Tells listeners the charge has ended so their effects stop before the weapon goes
			// away.
			if (null != ChargeStateChangedEvent)
			{
				ChargeStateChangedEvent(false, this);
			}
	        base.OnDestroy();
	    }

		public override void OnActorActivate()
		{
			base.OnActorActivate();

			// Between shots, ammo use per shot falls back to _minCharge, and the gun begins
			// charging as soon as it is activated.
			ammoConsumptionPerShot = _minCharge;
			Charge();
		}

		protected override void RemoveComponent()
		{
			ReloadingEvent -= OnReloading;
			LockShootingEvent -= OnShootingLock;
			if (_actorNetwork != null)
			{
				_actorNetwork.NetRoleChangedEvent -= OnNetRoleChanged;
				_actorNetwork = null;
			}
			base.RemoveComponent();
		}

		protected override void SetScheduledShotCount(int value)
		{
		    if (!_isRemoteControlled)
		    {
                _sheduledCount = value;
                if (!isReloading)
                {
                    if (StartChargeScheduledShotCountThreshold <= value)
                    {
                        // The charge is released only with no shooting lock, or when the single
                        // lock comes from reloading. Otherwise the call falls through to Charge,
                        // which does nothing if a charge is already running.
                        if (0 == shootingLockCount || 1 == shootingLockCount && isShootingLockedByReload)
                        {
                            Discharge();
                            return;
                        }
                    }
                    Charge();
                }
            }
            else
            {
                base.SetScheduledShotCount(value);
		    }
		}

		private void Charge()
		{
			if (_isCharging)
			{
				return;
			}

			float onChargeStartTime = Time.time;
			if (onChargeStartTime < _startChargeTime && !_isCharging)
			{
				_startChargeTime = onChargeStartTime;
				_isCharging = true;

				if (null != ChargeStateChangedEvent)
				{
					ChargeStateChangedEvent(true, this);
				}
			}
		}

		private void Discharge()
		{
			if (!_isCharging)
			{
				return;
			}

			float chargeTime = Time.time - _startChargeTime;
			_startChargeTime = float.MaxValue;
			_isCharging = false;
			// The cast truncates: 1.9 s at rate 5 gives 9.5, which becomes 9.
			int charge = (int)(chargeTime * _chargeRate);
			if (charge < _minCharge)
			{
				charge = _minCharge;
			}
			else if (_maxCharge < charge)
			{
				charge = _maxCharge;
			}
			if (ammo < charge)
			{
				charge = (int)ammo;
			}
			// The base gun then fires this many shots' worth in one MakeShot.
			base.SetScheduledShotCount(charge);

			if (0f <= chargeTime)
			{
				if (null != ChargeStateChangedEvent)
				{
					ChargeStateChangedEvent(false, this);
				}
			}
		}

		protected override void MakeShot()
		{
			int charge = scheduledShotCount;
			// The scheduled count is clamped again, because it may also come straight from
			// SetScheduledShotCount on remote copies.
			if (_maxCharge < charge)
			{
				charge = _maxCharge;
			}

			shotCounterIncrement = charge;
			numProjectilesPerShot = charge;
			ammoConsumptionPerShot = charge;

			base.MakeShot();

			// Restores the default so only the fired shot used the larger ammo cost.
			ammoConsumptionPerShot = _minCharge;
		}

	    protected virtual void OnNetRoleChanged(NetRole newRole, NetRole oldRole, IActorNetwork actorNetwork)
        {
            _isRemoteControlled = !ActorNetwork.ActorNetwork.IsLocalControlledNetRole(newRole);
        }

		private void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
		{
			// The end of a reload restarts charging. The start of a reload cancels the charge
			// without firing it.
			if (!isReloading && wasReloading)
			{
				Charge();
			}
			else if (!wasReloading && isReloading)
			{
				_startChargeTime = float.MaxValue;
				_isCharging = false;

				if (null != ChargeStateChangedEvent)
				{
					ChargeStateChangedEvent(false, this);
				}
			}
		}

		private void OnShootingLock(bool isShootingLocked, IShootingWeapon weapon)
		{
		    // Once the last lock is released, the stored count is replayed, so a release requested
		    // during a lock still fires.
		    if (!_isRemoteControlled && 0 == shootingLockCount)
            {
				SetScheduledShotCount(_sheduledCount);
			}
		}
	}
}
