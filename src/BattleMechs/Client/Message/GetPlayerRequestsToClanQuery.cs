/*
 * Protobuf query for a player's requests to clans, holding only a Window at tag 1.
 */
using BattleMechs.Client.Api;
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetPlayerRequestsToClanQuery
    {
        [ProtoMember(1)]
        public Window Window { get; set; }
    }
}
