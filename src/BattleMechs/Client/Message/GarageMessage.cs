using BattleMechs.Client.Message.Festival;

namespace BattleMechs.Client.Message
{
    public class GarageMessage
    {
        public Collection<FestivalInfoMessage> Festivals;
        public CustomParamsMessage customParamsMessage;
        public GarageMessage fullPlayer;
        public GarageReward garageReward;
        public int labBadge;
        public long lastQuestModificationTime;
        public ProductListMessage products;
        public TimeMessage timeMessage;
        public AllTypesMessage types;
    }
}
