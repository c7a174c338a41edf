/*
 * Protobuf clan search query with a Window at tag 1, a name fragment at tag 2 and a country flag
 * at tag 3; null strings are not written.
 */
using BattleMechs.Client.Api;
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetClansByNameQuery
    {
        [ProtoMember(1)]
        public Window Window { get; set; }
        [ProtoMember(2)]
        public string PartOfClanName { get; set; }
        [ProtoMember(3)]
        public string CountryFlag { get; set; }
    }
}
