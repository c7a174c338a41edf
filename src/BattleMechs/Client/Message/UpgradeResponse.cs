/*
 * Upgrade start data: item, upgrade type, start time, duration, skip cost and video-ad state.
 */
namespace BattleMechs.Client.Message
{
    public class UpgradeResponse
    {
        public VideoAdStateMessage VideoAd;
        public string itemId;
        public int skipHardCost;
        public long startTime;
        public UpgradeType type;
        public int upgradeTime;
    }
}
