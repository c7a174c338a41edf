/*
 * Describes a shooting weapon in four areas: shot timing (interval, earliest next shot, counters,
 * last-shot position and direction), shooting locks, shots scheduled against server time, and ammo
 * with reloading. Each area has its own events so listeners can follow changes. maxRange and
 * Equipment link the weapon to its reach and to the equipment it belongs to.
 */
using System;
using Game.Equipment;
using UnityEngine;

namespace Game.Weapon
{
    /// <summary>
    /// A weapon that shoots from an ammo store: scheduled shots, shooting locks and reloading.
    /// </summary>
    public interface IShootingWeapon : IWeapon
    {
        float shotInterval { get; set; }
        float nextShotMinTime { get; set; }
        int shotCounter { get; set; }
        int shotCounterIncrement { get; set; }
        void GetLastShotMetrics(out Vector3 shotPosition, out Vector3 shotDirection);
        event WillShotDelegate WillShotEvent;
        event Action<IShootingWeapon> DidShotEvent;

        /// <summary>
        /// A count rather than a flag, so several LockShooting calls can be outstanding at once.
        /// </summary>
        int shootingLockCount { get; }
        void LockShooting();
        void UnlockShooting();
        event Action<bool, IShootingWeapon> LockShootingEvent;

        /// <summary>
        /// Scheduled shots use int server times, apart from the float local times used for shot
        /// timing.
        /// </summary>
        int ServerShotTime();
        int scheduledShotCount { get; set; }
        void SetScheduledShotCount(int value, int serverTime);
        void UpdateShotTime(int serverTime);
        event Action<int, bool, IShootingWeapon> ShootingStateChangedEvent;

        /// <summary>
        /// Ammo amounts are floats, so consumption and reload amounts can be fractional.
        /// </summary>
        float ammo { get; }
        float ammoConsumptionPerShot { get; }
        float ammoCapacity { get; }
        bool isReloading { get; }
        float reloadInterval { get; }
        float reloadAmmoPerInterval { get; }
        float reloadDurationPerAmmo { get; }
        float ammoAfterReloadComplete { get; }
        float reloadingEndTime { get; }
        /// <summary>
        /// Reloading may lock shooting; isShootingLockedByReload reports whether it does so now.
        /// </summary>
        bool isReloadLockShooting { get; }
        bool isShootingLockedByReload { get; }
        float autoReloadAmmoThreshold { get; }
        float lowAmmoThreshold { get; }
        event Action<IShootingWeapon> LowAmmoEvent;
        void Reload();
        void Reload(float newAmmo, bool lockShooting);
        void ReloadImmediate(float newAmmo);
        event Action<bool, bool, float, IShootingWeapon> ReloadingEvent;

        float maxRange { get; }
        IEquipment Equipment { get; set; }
    }
}
