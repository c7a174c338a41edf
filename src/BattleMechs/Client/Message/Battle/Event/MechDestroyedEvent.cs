/*
 * Battle event naming the destroyed player's ID and the destroying player's ID.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class MechDestroyedEvent : BattleEvent
    {
        public string destructorPlayerId;
        public string playerId;
    }
}
