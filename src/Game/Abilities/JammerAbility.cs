/*
 * Makes the actor stealthy while the duration ability is active and, on each activation, switches
 * on an antenna component taken from the slotted equipment for the ability's duration.
 */
using Game.Common;
using Game.Equipment;
using UnityEngine;

namespace Game.Abilities
{
    public class JammerAbility : NetworkAbilityWithDuration
    {
        private ChargeStalkerAntenna _chargeStalkerAntena;

        protected override void UpdateState()
        {
            base.UpdateState();

            var combatActor = actor as ActorTools.BaseCombatActor;
            // Stealth follows the active flag both ways; actors that are not combat actors are
            // skipped.
            if (combatActor != null) combatActor.stealth = active;

            if (_chargeStalkerAntena != null && active)
            {
                _chargeStalkerAntena.SetActive(true, _duration);
            }
        }

        /// <summary>
        /// Besides storing animation components like the base handler, takes the first antenna
        /// component found in matching equipment and keeps it until destruction.
        /// </summary>
        protected override void OnEquipmentChangedEvent(Common.CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot)
        {
            for (var i = 0; i < _equipmentSlotIndex.Length; i++)
            {
                if (slot.slotIndex == _equipmentSlotIndex[i])
                {
                    var equipment = slot.equipment;

                    if (equipment != null)
                    {
                        _equipment[i] = Iface.FindIface<AnimatedEquipment>(equipment);

                        if (_chargeStalkerAntena == null)
                        {
                            _chargeStalkerAntena = Iface.FindIface<ChargeStalkerAntenna>(equipment);
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            _chargeStalkerAntena = null;
        }

        /// <summary>
        /// Falls back to a fixed name, and the icon method below to a fixed icon key, when none is
        /// configured.
        /// </summary>
        public override string GetAbilityName()
        {
            if (!string.IsNullOrEmpty(_name))
                return _name;

            return "Stalker ability";
        }

        public override string GetAbilityIcon()
        {
            if (!string.IsNullOrEmpty(_icon))
                return _icon;

            return "ch_stalker";
        }
    }
}
