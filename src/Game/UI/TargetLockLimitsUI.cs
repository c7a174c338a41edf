/*
 * Shows the lock-limits object while it is switched on through SetActive or while the target lock
 * state is beyond NoTarget. Visibility is recomputed on each SetActive call and on each lock state
 * change.
 */
using Game.Core;
using Game.Match;
using Game.UI;
using Game.Weapon;

namespace Game.UI
{
    public class TargetLockLimitsUI : PlayerTargetLockLimits
    {
        bool _active = false;

        public void SetActive(bool active)
        {
            _active = active;
            gameObject.SetActive(active || (TargetLocking != null && TargetLockState.NoTarget < TargetLocking.targetLockState));
        }

        protected override void OnTargetLockStateChanged(
            TargetLockState newState,
            TargetLockState oldState,
            ITargetLocking targetLocking)
        {
            gameObject.SetActive(_active || TargetLockState.NoTarget < newState);
        }
    }
}
