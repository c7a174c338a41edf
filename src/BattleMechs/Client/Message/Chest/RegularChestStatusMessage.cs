/*
 * Gives the regular chest rewards, the division and the regular chest summary together.
 */
namespace BattleMechs.Client.Message.Chest
{
    public class RegularChestStatusMessage
    {
        public Collection<ChestRewardMessage> ChestRewardMessages;
        public IdWithLong Division;
        public RegularChestInfoLite RegularChestInfoLite;
    }
}
