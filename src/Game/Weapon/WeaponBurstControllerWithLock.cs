/*
 * Lets a burst keep firing after the owner's target lock is lost. It requires target locking from
 * the owner's ITargetLocking, and when the lock state leaves Locked mid-burst it unlocks the
 * weapon's shooting once. The matching LockShooting comes when the burst ends, a reload event
 * arrives, the lock state changes again or the actor changes. The base handler that cancels a
 * burst on a shooting lock is replaced with an empty one.
 */
using Game.Actor;
using Common = Game.Common.Iface;

namespace Game.Weapon
{

public class WeaponBurstControllerWithLock : WeaponBurstController
{
    private ITargetLocking          _targetLocking;
    /// <summary>
    /// True while an UnlockShooting issued here still lacks its LockShooting; this pairs each
    /// unlock with exactly one lock.
    /// </summary>
    private bool                    _ignoreTatgetUnlockUsed;

    protected override void SubscribeToWeaponEvents()
    {
        base.SubscribeToWeaponEvents();
        _weapon.ReloadingEvent     += OnReloading;
        _weapon.DidShotEvent       += OnDidShot;
    }

    protected override void UnsubscribeToWeaponEvents()
    {
        base.UnsubscribeToWeaponEvents();
        _weapon.ReloadingEvent     -= OnReloading;
        _weapon.DidShotEvent       -= OnDidShot;
    }

    protected override void OnWeaponActorChanged(IActor newActor, IActor oldActor, IWeapon weapon)
    {
        // Leaves the old owner's target locking, restoring any outstanding lock, before the base
        // switches actors.
        UnsubcribeToTargetLocking();
        base.OnWeaponActorChanged(newActor, oldActor, weapon);

        if (newActor != null)
        {
            // Subscribed after the base call, so _isBurstModeActive already reflects the new actor
            // when the replayed lock state arrives.
            SubcribeToTargetLocking();
        }
    }

    private void SubcribeToTargetLocking()
    {
        var owner   = _weapon.actor;

        _targetLocking  = Common.Iface.FindIface<ITargetLocking>(owner);
        if (_targetLocking != null)
        {
            // Paired with UnrequireTargetLocking when unsubscribing.
            _targetLocking.RequireTargetLocking();
            _targetLocking.TargetLockStateChangedEvent  +=  OnTargetLockStateChanged;
            // Replays the current state with Disabled as the old state.
            OnTargetLockStateChanged(_targetLocking.targetLockState, TargetLockState.Disabled, _targetLocking);
        }
    }

    private void UnsubcribeToTargetLocking()
    {
        if (_targetLocking != null)
        {
            LockShootingIfWasUnlocked();

            _targetLocking.UnrequireTargetLocking();
            _targetLocking.TargetLockStateChangedEvent  -= OnTargetLockStateChanged;
        }

        _targetLocking  = null;
    }

    private void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
    {
        LockShootingIfWasUnlocked();
    }

    private void OnDidShot(IShootingWeapon weapon)
    {
        // Subscribed after the base class's shot count, so a count of zero means the burst has
        // just ended and the weapon goes back to its locked state.
        if (_burstShotCount == 0)
        {
            LockShootingIfWasUnlocked();
        }
    }

    private void OnTargetLockStateChanged(TargetLockState newState, TargetLockState oldState, ITargetLocking targetLocking)
    {
        if (!_isBurstModeActive)
        {
            return;
        }

        // Example: losing the lock after the first shot of a burst unlocks shooting, while
        // regaining it, or losing it before any shot, restores the lock.
        if (_burstShotCount > 0 && newState != TargetLockState.Locked)
        {
            UnlockShootingForBurst();
        }
        else
        {
            LockShootingIfWasUnlocked();
        }
    }

    private void LockShootingIfWasUnlocked()
    {
        if (_ignoreTatgetUnlockUsed)
        {
            _ignoreTatgetUnlockUsed = false;
            _weapon.LockShooting();
        }
    }

    private void UnlockShootingForBurst()
    {
        if (!_ignoreTatgetUnlockUsed)
        {
            _ignoreTatgetUnlockUsed = true;

            if (_weapon != null)
            {
                _weapon.UnlockShooting();
            }
        }
    }

    /// <summary>
    /// Left empty so a shooting lock does not cancel the rest of the burst, as the base handler
    /// would.
    /// </summary>
    protected override void OnLockShooting(bool isShootingLocked, IShootingWeapon weapon)
    {

    }
}
}
