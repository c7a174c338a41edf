/*
 * Battle event giving the damaged player, the damaging player and an integer total damage.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class MechDamageEvent : BattleEvent
    {
        public string destructorPlayerId;
        public string playerId;
        public int totalDamage;
    }
}
