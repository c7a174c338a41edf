/*
 * Video-ad state: whether an ad is available, battles left, and minute values for boosts.
 */
namespace BattleMechs.Client.Message
{
    public class VideoAdStateMessage
    {
        public bool Available;
        public int BattlesLeft;
        public int RegularChestBoostMinutes;
        public int UpgradeMinutes;
    }
}
