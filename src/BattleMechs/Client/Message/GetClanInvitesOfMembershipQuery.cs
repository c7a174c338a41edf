/*
 * Protobuf query for clan membership invites; its only field is a Window at tag 1.
 */
using BattleMechs.Client.Api;
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetClanInvitesOfMembershipQuery
    {
        [ProtoMember(1)]
        public Window Window { get; set; }
    }
}
