/*
 * Gacha and festival calls returning RSG promises: settings for a happening id, opening or
 * resetting containers, reward history overall or by id, the rare drop log and festival info.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;

namespace BattleMechs.Client
{
	public interface IGachaResource
	{
		RSG.IPromise<Message.Gacha.GachaClientSettings> GetGachas(string happeningId);
		/// <summary>
		/// Takes a single GachaOpenMessage carrying the request data and resolves to the player's
		/// reward.
		/// </summary>
		RSG.IPromise<PlayerRewardMessage> OpenGachaContainer(Message.Gacha.GachaOpenMessage requestData);
		RSG.IPromise<PlayerRewardMessage> ResetGachaContainer(string presetType, string containerId);
		RSG.IPromise<AllRewardMessage> GetRewardHistory();
		RSG.IPromise<Message.Gacha.AllRareDropMessage> GetGachaWinnersLog();
		RSG.IPromise<AllRewardMessage> GetRewardHistoryById(string id);
		RSG.IPromise<Message.Gacha.GarageBadgesSettings> GetHappeningSettings();
		/// <summary>
		/// Resolves to a list, the only collection result among these calls.
		/// </summary>
		RSG.IPromise<List<Message.Festival.FestivalInfoMessage>> GetFestivalInfoMessage();
	}
}
