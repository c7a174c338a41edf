/*
 * Protobuf query for a player's clan invites, holding only a Window at tag 1.
 */
using BattleMechs.Client.Api;
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetPlayerInvitesToClanQuery
    {
        [ProtoMember(1)]
        public Window Window { get; set; }
    }
}
