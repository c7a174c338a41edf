/*
 * Battle event pairing a base ID with the player ending installation.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class FlagInstallationEndEvent : BattleEvent
    {
        public string baseId;
        public string playerId;
    }
}
