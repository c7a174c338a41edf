/*
 * Fetches a festival compensation reward from the gacha API by looking up the reward history entry
 * with the given history id.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using RSG;
using Zenject;

namespace MVCS.Services.Happenings
{
	public class CompensationService : ICompensationService
	{
		[Inject] protected IGachaResource Api;

		public IPromise<AllRewardMessage> FetchFestivalCompensation(string happeningId, string historyId)
		{
			return Api.GetRewardHistoryById(historyId);
		}
	}
}
