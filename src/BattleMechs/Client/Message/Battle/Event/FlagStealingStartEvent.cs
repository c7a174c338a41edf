/*
 * Battle event pairing a base ID with the player starting a steal.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class FlagStealingStartEvent : BattleEvent
    {
        public string baseId;
        public string playerId;
    }
}
