/*
 * Sale result: shards entries plus hard and soft amounts.
 */
namespace BattleMechs.Client.Message
{
    public class SellResponse
    {
        public Collection<IdWithLong> Shards;
        public long hard;
        public long soft;
    }
}
