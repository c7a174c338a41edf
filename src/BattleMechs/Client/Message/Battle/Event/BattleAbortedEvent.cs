/*
 * Battle event naming the player involved and an abort cause string.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class BattleAbortedEvent : BattleEvent
    {
        public string abortCause;
        public string playerId;
    }
}
