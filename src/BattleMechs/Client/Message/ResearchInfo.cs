/*
 * One research: long id, done flag, duration and remaining time as floats, soft and hard prices, a
 * soft boost price and an rp reward.
 */
namespace BattleMechs.Client.Message
{
    public class ResearchInfo
    {
        public long boostPriceSoft;
        public bool done;
        public float duration;
        public long hardPrice;
        public long id;
        public float remainingTime;
        public long rpReward;
        public long softPrice;
    }
}
