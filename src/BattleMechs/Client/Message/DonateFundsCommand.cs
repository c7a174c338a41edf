/*
 * Donates an integer amount of the named currency to the named event, as a protobuf command.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class DonateFundsCommand
    {
        [ProtoMember(1)]
        public string Event { get; set; }
        [ProtoMember(2)]
        public string Currency { get; set; }
        [ProtoMember(3)]
        public int Amount { get; set; }
    }
}
