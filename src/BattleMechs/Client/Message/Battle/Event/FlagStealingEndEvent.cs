/*
 * Battle event pairing a base ID with the player ending a steal.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class FlagStealingEndEvent : BattleEvent
    {
        public string baseId;
        public string playerId;
    }
}
