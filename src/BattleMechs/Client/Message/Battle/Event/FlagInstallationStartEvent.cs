/*
 * Battle event pairing a base ID with the player starting installation.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class FlagInstallationStartEvent : BattleEvent
    {
        public string baseId;
        public string playerId;
    }
}
