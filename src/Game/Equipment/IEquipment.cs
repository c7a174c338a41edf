/*
 * Contract for an equipment item mounted on an actor. It exposes a transform root, its components,
 * slot assignment, byte-keyed custom properties, a write-only skin id and an optional mount offset
 * that depends on suit flags.
 */
using Game.Actor;
using Game.Common;
using Game.Resource;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Equipment
{
    public interface IEquipment : IResource, IActorRelated
    {
        Transform root { get; }

        ReadOnlyArray<object> components { get; }

        IActor actor { get; }

        int slotIndex { get; }

        void SetSlot(IActor actor, int slotIndex);

        string equipmentName { get; }

        Dictionary<byte, object> customProperties { get; }

        void SetCustomProperty(byte key, object value);

        string skinId { set; }

        bool HasMountOffset { get; }

        Vector3 GetMountOffset(EquipmentFlags flags);
    }
}
