using BattleMechs.Client.Api.V1.Support;
namespace BattleMechs.Client.Message
{
    public class GetPlayerSupportInfoResponse
    {
        public PlayerSupportInfo Info;
    }
}
