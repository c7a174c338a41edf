/*
 * Battle event carrying only the base ID whose flag was stolen.
 */
namespace BattleMechs.Client.Message.Battle.Event
{
    public class FlagStolenEvent : BattleEvent
    {
        public string baseId;
    }
}
