/*
 * Indexed read-only collection of equipment slots that also raises equipment changes, passing the
 * slot concerned.
 */
using Game.Actor;
using Game.Common;
using System;
using System.Collections.Generic;

namespace Game.Equipment
{
    public interface IEquipmentSlotCollection
        : Game.Common.IReadOnlyCollection<IEquipmentSlot>
    {
        event Action<CollectionChangeInfo<IEquipment>, IEquipmentSlot> EquipmentChangedEvent;
    }
}
