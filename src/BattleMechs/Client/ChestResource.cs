/*
 * Requests chest status, chest opening and ad-based chest rewards, and returns promises. The
 * battle chest status and honor rewards reads use GET. Every other call is a POST, with a new
 * empty object as the body when there is nothing to send.
 */
using RSG;
using RestClient;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;

namespace BattleMechs.Client
{
    public class ChestResource : PromiseResource, IChestResource
    {
        public ChestResource() : base("chest")
        {
        }

        public IPromise<RegularChestStatusMessage> GetChestStatus()
        {
            return DoPost<RegularChestStatusMessage>("regular/status", new object());
        }

        public IPromise<RegularChestOpenRewardMessage> OpenChests()
        {
            return DoPost<RegularChestOpenRewardMessage>("regular/open", new object());
        }

        public IPromise<BattleChestStatusMessage> GetBattleChestStatus()
        {
            return DoGet<BattleChestStatusMessage>("battle/status");
        }

        public IPromise<WalletUpdateMessage> CheatChestAdd()
        {
            // This call answers with a WalletUpdateMessage rather than chest data.
            return DoPost<WalletUpdateMessage>("cheat/chest/add", new object());
        }

        public IPromise<RegularChestInfoLite> SkipByAd(VideoAdInGame placement)
        {
            // Only Placement is set; unlike UpgradeRewardByAd, no id goes with this message.
            var message = new VideoAdWatchedMessage {Placement = placement.ToString()};

            return DoPost<RegularChestInfoLite>("regular/video-ad/forward1", message);
        }

        public IPromise<BattleChestStatusMessage> GetHonorRewards()
        {
            return DoGet<BattleChestStatusMessage>("battle/honor-rewards");
        }

        public IPromise<string> UpgradeRewardByAd(string chestId, VideoAdInGame placement)
        {
            var message = new VideoAdWatchedMessage
            {
                id = chestId, 
                Placement = placement.ToString()
            };

            // The reply is typed as a plain string rather than a message class. The chest id and
            // placement share one VideoAdWatchedMessage.
            return DoPost<string>("battle/video-ad/reward", message);
        }
    }
}
