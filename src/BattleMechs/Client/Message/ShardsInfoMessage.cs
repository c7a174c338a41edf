/*
 * Wraps a collection of shard info messages in one list.
 */
namespace BattleMechs.Client.Message
{
    public class ShardsInfoMessage
    {
        public Collection<ShardInfoMessage> List;
    }
}
