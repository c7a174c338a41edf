/*
 * Battle event giving the finish type, both team scores and the BattleResult value.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class BattleFinishedEvent : BattleEvent
    {
        public FinishType finishType;
        public int foreignTeamScore;
        public int ownTeamScore;
        public BattleResult result;
    }
}
