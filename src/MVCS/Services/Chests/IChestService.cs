using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using Game.Core;
using RSG;

namespace MVCS.Services.Chests
{
	/// <summary>
	/// Regular chests: status, opening and skipping the wait by a video ad.
	/// </summary>
	public interface IChestService : IChestTimeProvider
	{
		bool RegularChestsEnabled { get; }

		IPromise<RegularChestOpenRewardMessage> OpenAll();

		IPromise<RegularChestStatusMessage> CachedStatus();

		IPromise<WalletUpdateMessage> CheatAddChest();

		IPromise<RegularChestInfoLite> SkipByAd(VideoAdInGame placement);
	}
}
