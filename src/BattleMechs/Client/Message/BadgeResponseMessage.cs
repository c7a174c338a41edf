namespace BattleMechs.Client.Message
{
    public class BadgeResponseMessage
    {
        public int clanBadge;
        public int labBadge;
        public long lastQuestModificationTime;
        public int questBadge;
    }
}
