/*
 * A mech reward: mech type, level and equipment as SlotsKeyValuePair entries.
 */
namespace BattleMechs.Client.Message
{
    public class MechRewardMessage
    {
        public Collection<SlotsKeyValuePair> equipment;
        public int mechLevel;
        public string mechType;
    }
}
