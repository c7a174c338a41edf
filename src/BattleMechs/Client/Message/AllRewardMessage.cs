/*
 * Wraps a Collection of RewardItemMessage entries in one message.
 */
namespace BattleMechs.Client.Message
{
    public class AllRewardMessage
    {
        public Collection<RewardItemMessage> items;
    }
}
