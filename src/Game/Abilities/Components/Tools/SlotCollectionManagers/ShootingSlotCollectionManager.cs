/*
 * Keeps one ShootingSlotManager per equipment slot of the actor and passes shooting, rotation,
 * aiming and reload requests to it by slot index. The managers are created once the actor starts,
 * sized to the slot collection, and filled through ForceUpdate. After that, equipment changes
 * reported by the base class pass the new equipment to the matching manager.
 */
namespace Game.Abilities.Components.Tools.SlotCollectionManagers
{
    using UnityEngine;
    using Common;
    using Equipment;

    public class ShootingSlotCollectionManager : SlotCollectionManager
    {
        private ShootingSlotManager[] _shootingEquipment;

        public override void OnActorStart()
        {
            base.OnActorStart();

            // The base call has already found the slot collection, so its count is available here.
            _shootingEquipment = new ShootingSlotManager[_slotCollection.count];

            for (int i = 0; i < _shootingEquipment.Length; i++)
                _shootingEquipment[i] = new ShootingSlotManager();

            // Replays every slot's current equipment so the managers start filled.
            ForceUpdate();
        }

        public void SetShooting(int slotIndex, bool state)
        {
            // Calls made before the actor starts, or with an out-of-range index, are ignored.
            if (_shootingEquipment == null || slotIndex < 0 ||
                slotIndex >= _shootingEquipment.Length)
            {
                return;
            }

            _shootingEquipment[slotIndex].SetShooting(state);
        }

        public void SetRotating(int slotIndex, bool state)
        {
            if (_shootingEquipment == null || slotIndex < 0 || slotIndex >= _shootingEquipment.Length)
                return;

            _shootingEquipment[slotIndex].SetRotating(state);
        }

        public void SetAiming(int slotIndex, bool state)
        {
            if (_shootingEquipment == null || slotIndex < 0 || slotIndex >= _shootingEquipment.Length)
                return;

            _shootingEquipment[slotIndex].SetAiming(state);
        }

        public void ForceReload(int slotIndex)
        {
            if (_shootingEquipment == null || slotIndex < 0 || slotIndex >= _shootingEquipment.Length)
                return;

            _shootingEquipment[slotIndex].ForceReload();
        }

        /// <summary>
        /// The change info is not read, so ForceUpdate can pass null for it.
        /// </summary>
        protected override void OnEquipmentChanged(CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot)
        {
            _shootingEquipment[slot.slotIndex].SetEquipment(slot.equipment);
        }
    }
}
