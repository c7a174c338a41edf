/*
 * When Work runs, asks the shooting slot manager to force a reload of each listed slot index, in
 * array order.
 */
using Game.Abilities.Components.Tools.SlotCollectionManagers;
using UnityEngine;

namespace Game.Abilities.Components
{
    public class ForceReloadComponent : WorkComponent
    {
        [SerializeField] private ShootingSlotCollectionManager _shootingSlotCollectionManager;
        [SerializeField] private int[] _slotIndeces;

        protected override void Work()
        {
            foreach (var slotIndex in _slotIndeces)
            {
                _shootingSlotCollectionManager.ForceReload(slotIndex);
            }
        }
    }
}
