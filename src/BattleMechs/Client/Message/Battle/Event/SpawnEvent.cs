/*
 * Battle event recording which player spawned which mech on which team.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class SpawnEvent : BattleEvent
    {
        public string mechId;
        public string playerId;
        public string teamId;
    }
}
