using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    public class GetPlayerInvitesToClanResponse
    {
        public List<PlayerInviteToClan> Invites;
    }
}
