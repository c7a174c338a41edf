namespace BattleMechs.Client.Message
{
    public class GetClanDetailsResponse
    {
        public ClanWithParticipants Clan;
    }
}
