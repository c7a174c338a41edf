/*
 * Contract for one equipment slot: its index, fire button, suit flags, mount position and current
 * equipment, plus mounting and a change event.
 */
using Game.Actor;
using Game.Common;
using System;
using UnityEngine;

namespace Game.Equipment
{
    public interface IEquipmentSlot
    {
        int slotIndex
        {
            get;
        }

        IEquipment equipment
        {
            get;
        }

        FireButton fireButton
        {
            get;
        }

        EquipmentFlags suitFlags
        {
            get;
        }

        Vector3 mountPosition
        {
            get;
        }

        IEquipment Mount(IEquipment equipment);

        /// <summary>
        /// The event passes the change info together with the slot where the change happened.
        /// </summary>
        event Action<CollectionChangeInfo<IEquipment>, IEquipmentSlot> EquipmentChangedEvent;
    }
}
