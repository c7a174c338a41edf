/*
 * Protobuf view of one mech inside PlayerViewMessage: preset index, equipment as IdWithType at tag
 * 2, level, rank, skin, slot and type id, numbered 1 to 7.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class MechViewMessage
    {
        [ProtoMember(1)]
        public int PresetIndex;
        [ProtoMember(2)]
        public Collection<IdWithType> equipments;
        [ProtoMember(3)]
        public int level;
        [ProtoMember(4)]
        public int rank;
        [ProtoMember(5)]
        public string skin;
        [ProtoMember(6)]
        public int slot;
        [ProtoMember(7)]
        public string typeId;
    }
}
