/*
 * Extends a network ability so that while it is active the mech's motion faces the turret
 * direction, its movement direction is locked, and the weapons in the configured slots cannot
 * shoot. Weapon locks apply only while the first ability equipment, exposed as shield, is present.
 * OnActorStart resolves the weapons from their slot indexes. Equipment changes keep that list and
 * the lock state current: removed weapons are unlocked and dropped, and new ones in listed slots
 * are taken in and locked if the lock is on. isBlocked records whether the locks are applied, so
 * that each lock or unlock runs once per change.
 */
using System;
using UnityEngine;
using Game.AnimActor;
using Game.Common;
using Game.Equipment;
using Game.Actor;
using Game.Weapon;

namespace Game.Abilities
{
    public class RhinoRushAbility : NetworkAbility
    {
        [Header("Rhino Specific")]
        [SerializeField]
        int[] _blockWeaponSlotIndexes;

        /// <summary>
        /// Parallel to _blockWeaponSlotIndexes; an entry is null while its slot is out of range or
        /// empty.
        /// </summary>
        IEquipment[] _blockWeapons;
        /// <summary>
        /// True while shooting locks are applied to the listed weapons.
        /// </summary>
        bool isBlocked = false;
        AnimMotion _motion;
        Turret _turret;

        public override void OnActorStart()
        {
            base.OnActorStart();
            // Left null when the motion is not an AnimMotion, which turns off rotation and
            // direction locking.
            _motion = actor.FindIface<IMotion>() as AnimMotion;
            _turret = actor.FindIface<IAimingController>() as Turret;
            AttachBlockWeapons();
        }

        private void AttachBlockWeapons()
        {
            IEquipmentSlotCollection slotCollection = actor.FindIface<IEquipmentSlotCollection>();
            _blockWeapons = new IEquipment[_blockWeaponSlotIndexes.Length];
            for (int i = 0; i < _blockWeaponSlotIndexes.Length; i++)
            {
                // Slot indexes at or beyond the collection count are skipped and leave a null
                // entry.
                if (_blockWeaponSlotIndexes[i] < slotCollection.count && slotCollection[_blockWeaponSlotIndexes[i]].equipment != null)
                {
                    _blockWeapons[i] = slotCollection[_blockWeaponSlotIndexes[i]].equipment;
                }
            }
        }

        protected override void OnEquipmentChangedEvent(CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot)
        {
            base.OnEquipmentChangedEvent(eq, slot);
            // A change in the ability's own equipment slot matters only when it leaves the slot
            // empty; the weapon locks are then lifted.
            if (slot.slotIndex == _equipmentSlotIndex[0])
            {
                if (shield == null)
                {
                    if (isBlocked)
                        SetLockOnWeapons(false);
                }
                return;
            }

            if (eq != null && eq.removedItem != null)
            {
                for (int i = 0; i < _blockWeapons.Length; i++)
                {
                    // Matched by the removed item's slot index; a blocked weapon is unlocked
                    // before its reference is dropped so that it does not stay locked.
                    if (_blockWeapons[i] != null && _blockWeapons[i].slotIndex == eq.removedItem.slotIndex)
                    {
                        if (isBlocked)
                            SetLockOnWeaponComponents(_blockWeapons[i], false);
                        _blockWeapons[i] = null;
                    }
                }
            }

            for (int i = 0; i < _blockWeaponSlotIndexes.Length; i++)
            {
                if (_blockWeaponSlotIndexes[i] == slot.slotIndex)
                {
                    _blockWeapons[i] = slot.equipment;
                    if (isBlocked)
                        SetLockOnWeaponComponents(_blockWeapons[i], true);
                }
            }
        }

        private void SetLockOnWeapons(bool shouldLock)
        {
            // Already in the requested state, so nothing is done; this keeps lock and unlock calls
            // paired.
            if (isBlocked == shouldLock)
                return;

            for (int i = 0; i < _blockWeapons.Length; i++)
            {
                SetLockOnWeaponComponents(_blockWeapons[i], shouldLock);
            }

            isBlocked = shouldLock;
        }

        private void SetLockOnWeaponComponents(IEquipment eq, bool shouldLock)
        {
            if (eq == null)
            {
                return;
            }

            var comps = eq.components;
            // Only components that implement IShootingWeapon are locked or unlocked; others are
            // left alone.
            for (int i = 0; i < comps.count; i++)
            {
                IShootingWeapon shootingWeaponComp = comps[i] as IShootingWeapon;
                if (shootingWeaponComp != null)
                {
                    if (shouldLock)
                        shootingWeaponComp.LockShooting();
                    else
                        shootingWeaponComp.UnlockShooting();
                }
            }
        }

        protected override void UpdateState()
        {
            base.UpdateState();
            // Locks while the ability is active with the shield equipped, and unlocks otherwise.
            SetLockOnWeapons(_active && _equipment[0] != null);
            if (_motion != null)
            {
                if (_active)
                {
                    // Faces the turret before the direction lock below takes hold; LateUpdate
                    // keeps re-aiming every frame while active.
                    _motion.RotateTo(_turret.currentDirection);
                }
                //Disallow to change direction for next period to avoid rotate-and-move bug
                _motion.directionLocked = _active;
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (_motion != null && _active)
            {
                _motion.RotateTo(_turret.currentDirection);
            }
        }

        AnimatedEquipment shield
        {
            get
            {
                return _equipment.Length > 0 ? _equipment[0] : null;
            }
        }

        /// <summary>
        /// Falls back to a fixed name, and below to a fixed icon, when none is configured.
        /// </summary>
        public override string GetAbilityName()
        {
            if (!String.IsNullOrEmpty(_name))
                return _name;
            else
                return "Rhino ability";
        }

        public override string GetAbilityIcon()
        {
            if (!String.IsNullOrEmpty(_icon))
                return _icon;
            else
                return "ch_rhino";
        }
    }
}
