/*
 * Protobuf equipment entry of a PresetMech: item id, level, rank and slot number at tags 1 to 4.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class PresetMechEquip
    {
        [ProtoMember(1)]
        public string ItemId;
        [ProtoMember(2)]
        public int Level;
        [ProtoMember(3)]
        public int Rank;
        [ProtoMember(4)]
        public int SlotNumber;
    }
}
