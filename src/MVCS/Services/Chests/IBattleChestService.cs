using BattleMechs.Client.Message.Chest;
using Game.Core;
using MVCS.View.Chest.Battle;
using RSG;

namespace MVCS.Services.Chests
{
	/// <summary>
	/// Battle chests: status, honor rewards and the reward upgrade by a video ad.
	/// </summary>
	public interface IBattleChestService
	{
		BattleChestHonorWrapper Honor { get; }

		bool BattleChestsEnabled { get; }

		BattleChestStatusMessage GetStatusAdaptedForPostcombat();

		IPromise<BattleChestStatusMessage> RequestStatusAdaptedForGarage();

		IPromise<string> UpgradeRewardByAd(string chestDivision, VideoAdInGame placement);

		IPromise<BattleChestInfoMessage> GetRewardForChestType(string league);
	}
}
