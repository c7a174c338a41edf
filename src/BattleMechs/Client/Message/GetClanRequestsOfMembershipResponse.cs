/*
 * Protobuf response holding the List of ClanRequestsOfMembership entries at tag 1; renumbering
 * that tag would stop existing payloads from filling it.
 */
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using ProtoBuf;
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetClanRequestsOfMembershipResponse
    {
        [ProtoMember(1)]
        public List<ClanRequestsOfMembership> Requests;
    }
}
