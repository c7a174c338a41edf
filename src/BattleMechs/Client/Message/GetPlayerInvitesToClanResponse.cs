using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    public class GetPlayerInvitesToClanResponse
    {
        public List<PlayerInviteToClan> Invites;
    }
}
