namespace BattleMechs.Client.Message
{
    public class GetClansByNameResponse
    {
        public Collection<Api.V1.Clans.Clan> Clans;
    }
}
