namespace BattleMechs.Client.Message.Battle.Event
{
    public class BattleEvent
    {
        public long millis;
    }
}
