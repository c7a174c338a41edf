/*
 * Gives one buff kind's clan, personal and total decimal values, in protobuf fields 1, 3 and 4.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message.Buff
{
    [ProtoContract]
    public class ClientBuffInfo
    {
        [ProtoMember(1)]
        public decimal Clan;
        [ProtoMember(2)]
        public string Kind;
        [ProtoMember(3)]
        public decimal Personal;
        [ProtoMember(4)]
        public decimal Total;
    }
}
