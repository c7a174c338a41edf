using UnityEngine;
using Game.Common;
using Game.Actor;
using Game.ActorNetwork;
namespace Game.Weapon
{
	public class WeaponTargetLock : MonoBehaviour, IUpdatable
	{
		float _weaponMinRange, _weaponMaxRange;
		IShootingWeapon _weapon;
		IActorNetwork _actorNetwork;
		ITargetLocking _targetLocking;
		ITargetController _targetController;
		bool _isLockShooting;
		[SerializeField] MonoBehaviour _weaponComponent;
		void OnEnable()
		{
			_weapon = _weaponComponent as IShootingWeapon;
			if (null != _weapon)
			{
				_weaponMaxRange = _weapon.maxRange;
				_weaponMinRange = 0;
				_weapon.ActorChangedEvent += OnWeaponActorChanged;
				var actor = _weapon.actor;
				if (null != actor)
				{
					OnWeaponActorChanged(actor, null, _weapon);
				}
			}
		}
		void OnDisable()
		{
			ClearTargetLocking();
			ClearActorNetwork();
			if (null != _weapon)
			{
				_weapon.ActorChangedEvent -= OnWeaponActorChanged;
				UnlockShootingIfLocked();
			}
			_weapon = null;
		}
		void OnWeaponActorChanged(IActor newActor, IActor oldActor, IWeapon weapon)
		{
			ClearTargetLocking();
			ClearActorNetwork();
			if (null != newActor)
			{
				_actorNetwork = newActor.FindIface<IActorNetwork>();
				if (null != _actorNetwork)
				{
					_actorNetwork.NetRoleChangedEvent += OnNetRoleChanged;
					var netRole = _actorNetwork.netRole;
					if (!ActorNetwork.ActorNetwork.IsLocalControlledNetRole(netRole))
					{
						UnlockShootingIfLocked();
						return;
					}
				}
				SetupTargetLocking();
			}
		}
		void ClearActorNetwork()
		{
			if (null != _actorNetwork)
			{
				_actorNetwork.NetRoleChangedEvent -= OnNetRoleChanged;
				_actorNetwork = null;
			}
		}
		void OnNetRoleChanged(NetRole newRole, NetRole oldRole, IActorNetwork actorNetwork)
		{
			if (ActorNetwork.ActorNetwork.IsLocalControlledNetRole(newRole))
			{
				if (null == _targetLocking)
				{
					SetupTargetLocking();
				}
			}
			else
			{
				ClearTargetLocking();
				if (NetRole.RemoteControlled == newRole)
				{
					UnlockShootingIfLocked();
				}
			}
		}
		void SetupTargetLocking()
		{
			var actor = _weapon.actor;
			_targetLocking = actor.FindIface<ITargetLocking>();
			if (null != _targetLocking)
			{
				if (1.0f < _targetLocking.maxTargetLockDistance - _weaponMaxRange)
				{
					_targetController = actor.FindIface<ITargetController>();
				}
				_targetLocking.RequireTargetLocking();
				_targetLocking.TargetLockStateChangedEvent += OnTargetLockStateChanged;
				OnTargetLockStateChanged(_targetLocking.targetLockState, TargetLockState.Disabled, _targetLocking);
			}
		}
		void ClearTargetLocking()
		{
			UpdateQueue.RemoveFromUpdateQueue(this);
			if (null != _targetLocking)
			{
				_targetLocking.TargetLockStateChangedEvent -= OnTargetLockStateChanged;
				_targetLocking.UnrequireTargetLocking();
				_targetLocking = null;
			}
			_targetController = null;
		}
		void OnTargetLockStateChanged(TargetLockState newState, TargetLockState oldState, ITargetLocking targetLocking)
		{
			if (TargetLockState.Locked == newState)
			{
				if (null != _targetController)
				{
					UpdateQueue.AddToUpdateQueue(this);
				}
				else
				{
					UnlockShootingIfLocked();
				}
			}
			else
			{
				UpdateQueue.RemoveFromUpdateQueue(this);
				LockShootingIfNotLocked();
			}
		}
		IUpdatable IUpdatable.next { get; set; }
		IUpdatable IUpdatable.prev { get; set; }
		public void DoUpdate()
		{
			if (_targetController.distanceToTarget <= _weaponMaxRange && _targetController.distanceToTarget >= _weaponMinRange)
			{
				UnlockShootingIfLocked();
			}
			else
			{
				LockShootingIfNotLocked();
			}
		}
		void LockShootingIfNotLocked()
		{
			if (!_isLockShooting)
			{
				_isLockShooting = true;
				_weapon.LockShooting();
			}
		}
		void UnlockShootingIfLocked()
		{
			if (_isLockShooting)
			{
				_isLockShooting = false;
				if (null != _weapon)
				{
					_weapon.UnlockShooting();
				}
			}
		}
	}
}
