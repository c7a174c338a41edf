using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    public class GetClanRequestsOfMembershipResponse
    {
        public List<ClanRequestsOfMembership> Requests;
    }
}
