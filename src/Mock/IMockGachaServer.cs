using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;

namespace Mock
{
	/// <summary>
	/// A stand-in gacha server kept in memory, answering for one happening.
	/// </summary>
	public interface IMockGachaServer
	{
		GachaClientSettings GetGachaContainers(string happeningId);

		PlayerRewardMessage OpenContainer(GachaOpenMessage requestData);

		PlayerRewardMessage ResetGacha(string containerId);
	}
}
