using BattleMechs.Client.Message;
using RSG;

namespace MVCS.Services.Happenings
{
	/// <summary>
	/// Fetches the rewards a finished festival compensates.
	/// </summary>
	public interface ICompensationService
	{
		IPromise<AllRewardMessage> FetchFestivalCompensation(string happeningId, string historyId);
	}
}
