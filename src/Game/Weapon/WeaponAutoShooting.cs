/*
 * Keeps a ShootingWeapon firing continuously while its actor is locally controlled. It follows the
 * weapon's actor to find that actor's IActorNetwork, and it enables itself only for locally
 * controlled net roles. While enabled, it schedules an endless shot count whenever the shooting
 * lock count is zero, and it clears the schedule when locked or disabled.
 */
using Game.ActorNetwork;
using UnityEngine;

namespace Game.Weapon
{
    public class WeaponAutoShooting : MonoBehaviour
    {
        [SerializeField]
        private ShootingWeapon _weaponComponent;

        private IActorNetwork _actorNetwork;

        private void Awake()
        {
            // _actorNetwork is still null here, so the component starts disabled. OnNetRoleChanged
            // enables it later, once the weapon's actor reports a locally controlled role.
            enabled = _weaponComponent != null && _actorNetwork != null && ActorNetwork.ActorNetwork.IsLocalControlledNetRole(_actorNetwork.netRole);

            if (_weaponComponent != null)
            {
                _weaponComponent.ActorChangedEvent += OnWeaponActorChanged;
            }
        }

        private void OnDestroy()
        {
            if (_weaponComponent != null)
            {
                _weaponComponent.ActorChangedEvent -= OnWeaponActorChanged;
            }

            if (_actorNetwork != null)
            {
                // The component also unhooks from the actor's network, because
                // OnWeaponActorChanged subscribed to it.
                _actorNetwork.NetRoleChangedEvent -= OnNetRoleChanged;
                _actorNetwork = null;
            }
        }

        private void OnEnable()
        {
            if (_weaponComponent != null)
            {
                _weaponComponent.ShootingStateChangedEvent += OnShootingStateChanged;
                _weaponComponent.LockShootingEvent += OnLockShootingChange;

                // An existing schedule is left alone. Auto fire starts on enable only when nothing
                // is queued.
                if (_weaponComponent.scheduledShotCount <= 0)
                {
                    UpdateAutoShootingState(_weaponComponent.shootingLockCount <= 0);
                }
            }
        }

        private void OnDisable()
        {
            if (_weaponComponent != null)
            {
                _weaponComponent.ShootingStateChangedEvent -= OnShootingStateChanged;
                _weaponComponent.LockShootingEvent -= OnLockShootingChange;
                UpdateAutoShootingState(false);
            }
        }

        private void OnWeaponActorChanged(Game.Actor.IActor newActor, Game.Actor.IActor oldActor, IWeapon weapon)
        {
            if (_actorNetwork != null)
            {
                _actorNetwork.NetRoleChangedEvent -= OnNetRoleChanged;
                _actorNetwork = null;
            }

            if (newActor != null)
            {
                _actorNetwork = Game.Common.Iface.FindIface<IActorNetwork>(newActor);

                if (_actorNetwork != null)
                {
                    _actorNetwork.NetRoleChangedEvent += OnNetRoleChanged;
                    // This applies the current role immediately, since the event only reports
                    // later changes.
                    OnNetRoleChanged(_actorNetwork.netRole, NetRole.Uninitialized, _actorNetwork);
                }
            }
        }

        private void OnNetRoleChanged(NetRole newRole, NetRole oldRole, IActorNetwork actorNetwork)
        {
            enabled = ActorNetwork.ActorNetwork.IsLocalControlledNetRole(newRole);
        }

        private void OnLockShootingChange(bool locked, IShootingWeapon weapon)
        {
            UpdateAutoShootingState(_weaponComponent.shootingLockCount <= 0);
        }

        private void OnShootingStateChanged(int scheduledShotCount, bool changedByShot, IShootingWeapon weapon)
        {
            // Changes caused by shots themselves are ignored. Any other change to the schedule is
            // overwritten with the auto-fire state again.
            if (changedByShot)
            {
                return;
            }

            UpdateAutoShootingState(_weaponComponent.shootingLockCount <= 0);
        }

        private void UpdateAutoShootingState(bool shouldShoot)
        {
            // int.MaxValue serves as an endless shot count, and 0 stops scheduled shots.
            int scheduledShootCount = shouldShoot ? int.MaxValue : 0;
            _weaponComponent.SetScheduledShotCount(scheduledShootCount, 0);
        }
    }
}
