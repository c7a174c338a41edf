/*
 * A proposal with id, type, sku and ppId, a reward, a promo flag with three show flags, and
 * playerStartShow and playerEndShow bounds as longs.
 */
namespace BattleMechs.Client.Message
{
    public class ProposalMessage
    {
        public string id;
        public bool isPromo;
        public long playerEndShow;
        public long playerStartShow;
        public string ppId;
        public ProposalRewardMessage reward;
        public bool showFirstPromo;
        public bool showSecondPromo;
        public bool showThirdPromo;
        public string sku;
        public string type;
    }
}
