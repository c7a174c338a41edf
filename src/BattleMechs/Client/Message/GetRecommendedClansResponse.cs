namespace BattleMechs.Client.Message
{
    public class GetRecommendedClansResponse
    {
        public Collection<Clan> Clans;
    }
}
