/*
 * Lets a single equipment slot lock or unlock shooting, turret rotation and aiming on whatever
 * equipment it holds. It remembers its own last request for each of the three, so only real
 * changes reach the weapons or turret. When the equipment changes, it picks up the new weapons and
 * turret and applies any state it had disabled to them.
 */
namespace Game.Abilities.Components.Tools.SlotCollectionManagers
{
    using System.Collections.Generic;
    using UnityEngine;

    using Common;
    using Weapon;
    using Equipment;

    public class ShootingSlotManager
    {
        /// <summary>
        /// Taken from the equipment's children; stays null when there is none, and rotation and
        /// aiming then only update the flags.
        /// </summary>
        private Turret _turret;
        private readonly List<IShootingWeapon> _shootingWeapons = new List<IShootingWeapon>(1);

        /// <summary>
        /// Last state this manager requested; all start as allowed, so a new manager sends nothing
        /// until something is disabled.
        /// </summary>
        private bool _shootingAllowedByThis = true;
        private bool _rotatingAllowerByThis = true;
        private bool _aimingAllowedByThis = true;

        public void SetEquipment(IEquipment equipment)
        {
            // References to the previous equipment are dropped, not unlocked.
            _shootingWeapons.Clear();
            _turret = null;

            if (equipment != null)
                GrabComponents(equipment);

            // Resetting the flag first makes the following call pass its change check, so the lock
            // is applied to the new weapons or turret.
            if (_shootingAllowedByThis == false)
            {
                _shootingAllowedByThis = true;
                SetShooting(false);
            }

            if (_rotatingAllowerByThis == false)
            {
                _rotatingAllowerByThis = true;
                SetRotating(false);
            }

            if (_aimingAllowedByThis == false)
            {
                _aimingAllowedByThis = true;
                SetAiming(false);
            }
        }

        public void SetShooting(bool enable)
        {
            // Repeated calls with the same value are ignored, so LockShooting and UnlockShooting
            // alternate for each weapon.
            if (_shootingAllowedByThis == enable)
                return;

            _shootingAllowedByThis = enable;
            for (int i = 0; i < _shootingWeapons.Count; i++)
            {
                if (enable)
                    _shootingWeapons[i].UnlockShooting();
                else
                    _shootingWeapons[i].LockShooting();
            }
        }

        public void SetRotating(bool enable)
        {
            if (_rotatingAllowerByThis == enable)
                return;

            _rotatingAllowerByThis = enable;
            
            if (_turret != null)
                _turret.SetRotationEnabled(enable);
        }

        public void SetAiming(bool enable)
        {
            if (_aimingAllowedByThis == enable)
                return;

            _aimingAllowedByThis = enable;
            
            if (_turret != null)
                _turret.SetAimTargetEnabled(enable);
        }

        /// <summary>
        /// Reloads every weapon found, whatever the shooting state.
        /// </summary>
        public void ForceReload()
        {
            for (int i = 0; i < _shootingWeapons.Count; i++)
                _shootingWeapons[i].Reload();
        }

        private void GrabComponents(IEquipment equipment)
        {
            // Every component of the equipment that implements IShootingWeapon is collected.
            ReadOnlyArray<object> comps = equipment.components;

            for (int i = 0; i < comps.count; i++)
            {
                var weapon = comps[i] as IShootingWeapon;
                if (weapon != null)
                    _shootingWeapons.Add(weapon);
            }

            // Equipment that is not a MonoBehaviour gets no turret.
            var monoEquipment = equipment as MonoBehaviour;

            if (monoEquipment != null)
                _turret = monoEquipment.GetComponentInChildren<Turret>();
        }
    }
}
