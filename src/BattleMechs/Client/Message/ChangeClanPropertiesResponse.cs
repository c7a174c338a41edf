namespace BattleMechs.Client.Message
{
    public class ChangeClanPropertiesResponse
    {
        public ClanWithParticipants Clan;
    }
}
