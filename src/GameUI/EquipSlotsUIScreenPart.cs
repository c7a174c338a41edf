using Game.Core;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// Mech equip screen part: the 3D list of the active preset's mechs, and the equipment slots of
    /// the selected mech.
    /// </summary>
    public class EquipSlotsUIScreenPart : MechsListViewUIScreenPart
    {
        [SerializeField] private UIWeaponEquipSlotController[] _slots;

        protected override void UpdateMechsList()
        {
            _mechs = MenuContext.GaragePresetsService.GetPresetMechs(true);
        }

        protected override void Update3DMechsList()
        {
            base.Update3DMechsList();
            RefreshSlots();
        }

        protected override void On3DListSnapped(Garage3DMechList list3D)
        {
            SelectMech(list3D.snappedIndex);
        }

        protected override void OnMechSelected()
        {
            MenuContext.CoreGameUI.GarageSelectedMech = _selectedMech;
            base.OnMechSelected();
            RefreshSlots();
        }

        /// <summary>
        /// One slot view a slot of the selected mech; the views past its slot count are hidden.
        /// </summary>
        private void RefreshSlots()
        {
            if (_slots == null)
            {
                return;
            }

            var slotsCount = _selectedMech != null ? _selectedMech.AvailableSlotsCount : 0;
            for (var i = 0; i < _slots.Length; i++)
            {
                var visible = i < slotsCount;
                _slots[i].gameObject.SetActive(visible);
                if (visible)
                {
                    _slots[i].slotIdx = i;
                    _slots[i].equipment = _selectedMech.GetEquipmentInSlot(i);
                }
            }
        }
    }
}
