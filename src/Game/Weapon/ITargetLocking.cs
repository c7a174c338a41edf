using System;

namespace Game.Weapon
{
    /// <summary>
    /// Locking onto the current target: weapons that need a lock require it while they are held.
    /// </summary>
    public interface ITargetLocking
    {
        float targetLockTime { get; set; }
        float targetLockedTime { get; }
        float maxTargetLockDistance { get; set; }
        TargetLockState targetLockState { get; }
        bool isLockingEnabled { get; }
        event Action<TargetLockState, TargetLockState, ITargetLocking> TargetLockStateChangedEvent;
        void RequireTargetLocking();
        void UnrequireTargetLocking();
    }
}
