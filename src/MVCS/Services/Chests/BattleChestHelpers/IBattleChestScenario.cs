using BattleMechs.Client.Message.Chest;
using MVCS.View.Chest.Battle;

namespace MVCS.Services.Chests.BattleChestHelpers
{
	/// <summary>
	/// How the battle chest honor is shown: in the garage or after a battle.
	/// </summary>
	public interface IBattleChestScenario
	{
		BattleChestHonorWrapper ConvertChestHonorToAdditions(BattleChestStatusMessage battleChestStatus);

		int MaxHonor { get; }
	}
}
