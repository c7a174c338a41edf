namespace BattleMechs.Client.Message.Battle.Event
{
    public class BattleFinishedEvent
    {
        public FinishType finishType;
        public int foreignTeamScore;
        public int ownTeamScore;
        public BattleResult result;
    }
}
