/*
 * Chest calls returning RSG promises: status and opening of regular chests, battle chest status
 * and honor rewards, ad-based skipping or upgrading, and a cheat that adds chests and resolves to
 * a wallet update.
 */
using BattleMechs.Client.Message;
using BattleMechs.Client.Request;

namespace BattleMechs.Client
{
	public interface IChestResource
	{
		RSG.IPromise<Message.Chest.RegularChestStatusMessage> GetChestStatus();
		RSG.IPromise<Message.Chest.RegularChestOpenRewardMessage> OpenChests();
		RSG.IPromise<Message.Chest.BattleChestStatusMessage> GetBattleChestStatus();
		RSG.IPromise<Message.Chest.WalletUpdateMessage> CheatChestAdd();
		/// <summary>
		/// The VideoAdInGame argument names the ad placement the call is made for, such as
		/// RegularChestSkip.
		/// </summary>
		RSG.IPromise<Message.Chest.RegularChestInfoLite> SkipByAd(VideoAdInGame placement);
		RSG.IPromise<Message.Chest.BattleChestStatusMessage> GetHonorRewards();
		/// <summary>
		/// Unlike the other calls here, this resolves to a plain string rather than a message type.
		/// </summary>
		RSG.IPromise<string> UpgradeRewardByAd(string chestId, VideoAdInGame placement);
	}
}
