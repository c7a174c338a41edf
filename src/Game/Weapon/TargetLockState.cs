/*
 * Lists the stages of a weapon's target lock, from disabled to locked.
 */
namespace Game.Weapon
{
    public enum TargetLockState
    {
        Disabled,
        NoTarget,
        Unlocked,
        Locking,
        Locked
    }
}
