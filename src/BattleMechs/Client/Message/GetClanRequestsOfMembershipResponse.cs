using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    public class GetClanRequestsOfMembershipResponse
    {
        public List<ClanRequestsOfMembership> Requests;
    }
}
