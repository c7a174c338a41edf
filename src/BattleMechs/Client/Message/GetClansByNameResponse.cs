namespace BattleMechs.Client.Message
{
    public class GetClansByNameResponse
    {
        public Collection<Clan> Clans;
    }
}
