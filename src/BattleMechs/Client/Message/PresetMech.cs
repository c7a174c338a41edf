/*
 * Protobuf mech within a Preset: ids, level, rank, skin, slot number, alive flag, and equipment as
 * PresetMechEquip at tag 1.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class PresetMech
    {
        [ProtoMember(1)]
        public Collection<PresetMechEquip> Equip;
        [ProtoMember(2)]
        public string Id;
        [ProtoMember(3)]
        public bool IsAlive;
        [ProtoMember(4)]
        public string ItemId;
        [ProtoMember(5)]
        public int Level;
        /// <summary>
        /// Nullable, so a missing preset index is not written and reads back as null rather than 0.
        /// </summary>
        [ProtoMember(6)]
        public int? PresetIndex;
        [ProtoMember(7)]
        public int Rank;
        [ProtoMember(8)]
        public string SkinId;
        [ProtoMember(9)]
        public int SlotNumber;
    }
}
