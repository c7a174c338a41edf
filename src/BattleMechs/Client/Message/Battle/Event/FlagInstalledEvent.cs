/*
 * Battle event carrying only the base ID where a flag was installed.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class FlagInstalledEvent : BattleEvent
    {
        public string baseId;
    }
}
