/*
 * Protobuf query with a single string, Event, at tag 1.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetFestivalInfoQuery
    {
        [ProtoMember(1)]
        public string Event { get; set; }
    }
}
