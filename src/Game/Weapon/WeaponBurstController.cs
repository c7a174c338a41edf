/*
 * Splits a shooting weapon's fire into bursts of _burstLength shots separated by _burstInterval,
 * but only while the weapon's actor is locally controlled or has no network component. Start hooks
 * the weapon's actor-change event and replays it for the current actor. Each actor change swaps
 * the net-role subscription and switches burst mode, and burst mode in turn hooks the shot,
 * shooting-state and lock events. These handlers share _burstShotCount: shots advance it, a
 * trigger release or a finished shot tops up the scheduled shots to complete the burst, and a
 * shooting lock cancels the rest of the burst.
 */
using Game.Actor;
using Game.ActorNetwork;
using Game.Common;
using Game.Match;
using Common = Game.Common.Iface;

using UnityEngine;

namespace Game.Weapon
{

public class WeaponBurstController : MonoBehaviour
{
    [SerializeField]
    private int         _burstLength;

    [SerializeField]
    private float       _burstInterval;


    protected IShootingWeapon   _weapon;

    private IActorNetwork       _actorNetwork;

    protected int       _burstShotCount;
    protected bool      _isBurstModeActive;

    public float burstInterval
    {
        get { return _burstInterval; }
        set { _burstInterval = value; }
    }

    void Start()
    {
        _weapon       = Common.Iface.FindIface<IShootingWeapon>(gameObject);

        _weapon.ActorChangedEvent              += OnWeaponActorChanged;

        OnWeaponActorChanged(_weapon.actor, null, _weapon);
    }

    void OnDestroy()
    {
        if (_weapon != null)
        {
            _weapon.ActorChangedEvent          -= OnWeaponActorChanged;

            // Passing a null actor turns burst mode off and releases the net-role subscription.
            OnWeaponActorChanged(null, null, _weapon);

            _weapon       = null;
        }
    }

    private void ActivateBurstMode()
    {
        // The flag keeps the weapon handlers from being added or removed twice.
        if (!_isBurstModeActive)
        {
            _isBurstModeActive  = true;

            SubscribeToWeaponEvents();
        }
    }

    private void DeactivateBurstMode()
    {
        if (_isBurstModeActive)
        {
            _isBurstModeActive  = false;
            UnsubscribeToWeaponEvents();
        }
    }

    protected virtual void SubscribeToWeaponEvents()
    {
        _weapon.DidShotEvent                   += DidShot;
        _weapon.ShootingStateChangedEvent      += OnShootingStateChanded;
        _weapon.LockShootingEvent              += OnLockShooting;
    }

    protected virtual void UnsubscribeToWeaponEvents()
    {
        _weapon.DidShotEvent                   -= DidShot;
        _weapon.ShootingStateChangedEvent      -= OnShootingStateChanded;
        _weapon.LockShootingEvent              -= OnLockShooting;
    }

    protected virtual void OnWeaponActorChanged(IActor newActor, IActor oldActor, IWeapon weapon)
    {
        // Releases the previous actor's net-role handler first, so repeated actor changes never
        // stack subscriptions.
        ClearActorNetwork();

        if (newActor != null)
        {
            _actorNetwork       = Common.Iface.FindIface<IActorNetwork>(newActor);

            if (_actorNetwork != null)
            {
                _actorNetwork.NetRoleChangedEvent   += OnNetRoleChanged;
                // Replays the current role with Uninitialized as the old role, so burst mode
                // matches the role at once.
                OnNetRoleChanged(_actorNetwork.netRole, NetRole.Uninitialized, _actorNetwork);
            }
            else
            {
                ActivateBurstMode();
            }
        }
        else
        {
            DeactivateBurstMode();
        }
    }

    private void ClearActorNetwork()
    {
        if (_actorNetwork != null)
        {
            _actorNetwork.NetRoleChangedEvent  -= OnNetRoleChanged;
            _actorNetwork                       = null;
        }
    }

    private void OnNetRoleChanged(NetRole newRole, NetRole oldRole, IActorNetwork actorNetwork)
    {
        if (ActorNetwork.ActorNetwork.IsLocalControlledNetRole(newRole) || newRole == NetRole.LocalControlledOnline)
        {
            ActivateBurstMode();
        }
        else
        {
            DeactivateBurstMode();
        }
    }

    private void DidShot(IShootingWeapon weapon)
    {
        // Because of short-circuit evaluation, shots fired while shooting is locked are not
        // counted. Example: with shotInterval 0.1, burstInterval 1.0 and a length of 3, the third
        // shot resets the count and adds 0.9 to the next shot time, making the gap 1.0.
        if (weapon.shootingLockCount <= 0 && _burstLength <= ++_burstShotCount)
        {
            _burstShotCount         = 0;
            weapon.nextShotMinTime  += (_burstInterval - weapon.shotInterval);
        }
    }

    private void OnShootingStateChanded(int scheduledShotCount, bool isChangedByShot, IShootingWeapon weapon)
    {
        if (scheduledShotCount <= 0)
        {
            if (isChangedByShot)
            {
                // Example: with a length of 3 and a count of 1, one more shot is scheduled; a
                // result of zero or less schedules nothing.
                var shotsPerBurst   = _burstLength - _burstShotCount - 1;

                if (shotsPerBurst > 0)
                {
                    weapon.scheduledShotCount   = shotsPerBurst;
                }
            }
            else if (_burstShotCount > 0)
            {
                // Example: releasing the trigger with a length of 3 and a count of 1 schedules 2
                // shots, so the burst still completes.
                weapon.scheduledShotCount       = _burstLength - _burstShotCount;
            }
        }
    }

    protected virtual void OnLockShooting(bool isShootingLocked, IShootingWeapon weapon)
    {
        if (isShootingLocked && _burstShotCount > 0)
        {
            // Example: with a length of 4 and a count of 1, three scheduled shots are removed and
            // the count restarts.
            var shotsPerBurst       = _burstLength - _burstShotCount;
            _burstShotCount         = 0;
            weapon.scheduledShotCount  -= shotsPerBurst;
        }
    }

}

}
