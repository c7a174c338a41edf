/*
 * One inbox entry: its id and type string, attached equipment as IdWithType, mech rewards,
 * key-value parameters and event info.
 */
namespace BattleMechs.Client.Message
{
    public class InboxMessage
    {
        public Collection<IdWithType> equipments;
        public EventInfoMessage eventInfo;
        public string id;
        public Collection<MechRewardMessage> mechs;
        public Collection<StringToString> parameters;
        public string type;
    }
}
