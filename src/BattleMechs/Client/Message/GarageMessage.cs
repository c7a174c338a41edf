/*
 * Delivers garage state in one message: the full player profile, the types catalogue, products,
 * proposals, dron info, festivals, the garage reward, lab badge, quest modification time, server
 * time and custom params. It derives from AbstractMessage, so any members defined there come along
 * with it.
 */
using BattleMechs.Client.Message.Festival;

namespace BattleMechs.Client.Message
{
    public class GarageMessage : AbstractMessage
    {
        public Collection<FestivalInfoMessage> Festivals;
        public CustomParamsMessage customParamsMessage;
        public Collection<DronInfoMessage> dronInfoMessage;
        public FullPlayer fullPlayer;
        public GarageReward garageReward;
        public int labBadge;
        public long lastQuestModificationTime;
        public ProductListMessage products;
        public Collection<ProposalMessage> proposals;
        public TimeMessage timeMessage;
        public AllTypesMessage types;
    }
}
