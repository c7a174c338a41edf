/*
 * Goal data listing mechs, each given by a type id and a localization key in the nested MechData.
 */
namespace BattleMechs.Client.Message
{
    public class InvitePostGoalInfo
    {
        public Collection<MechData> mechs;

        public class MechData
        {
            public string localizationKey;
            public string typeId;
        }
    }
}
