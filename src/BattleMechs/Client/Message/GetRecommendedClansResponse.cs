namespace BattleMechs.Client.Message
{
    public class GetRecommendedClansResponse
    {
        public Collection<Api.V1.Clans.Clan> Clans;
    }
}
