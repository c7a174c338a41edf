namespace BattleMechs.Client.Message
{
    public class CreateClanResponse
    {
        public ClanWithParticipants Clan;
    }
}
