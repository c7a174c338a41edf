/*
 * Battle event carrying only the affected player's ID.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class CriticalDamageEvent : BattleEvent
    {
        public string playerId;
    }
}
