/*
 * Protobuf response whose only field, at tag 1, is the List of InviteToClan entries.
 */
using BattleMechs.Client.Api.V1.Clans;
using ProtoBuf;
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetClanInvitesOfMembershipResponse
    {
        [ProtoMember(1)]
        public List<InviteToClan> Invites;
    }
}
