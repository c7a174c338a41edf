using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
namespace BattleMechs.Client.Message
{
    public class ChangeClanPropertiesResponse
    {
        public ClanWithParticipants Clan;
    }
}
