/*
 * Tells a SwappedGroupsController to switch to a configured group of slots, at the time chosen by
 * the WorkComponent work mode.
 */
using UnityEngine;

namespace Game.Abilities.Components.Swap
{
    public class SwapComponent : WorkComponent
    {
        [SerializeField]
        private SwappedGroupsController _swappedGroupsController;

        [SerializeField]
        private int _activeGroupIndex;

        protected override void Work()
        {
            // Does nothing when no controller is assigned.
            if (_swappedGroupsController != null)
                _swappedGroupsController.SwapTo(_activeGroupIndex);
        }
    }
}
