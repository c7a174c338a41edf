/*
 * An upgradable item's id, level, rank, upgrade timing and costs, with clones for the previous and
 * next level.
 */
using BattleMechs.Client.Message;
using Game.UI;

public interface IUpgradableItem
{
	string Id { get; }
	string TypeId { get; }
	int Level { get; }
	int Rank { get; }
	string Name { get; }
	int DisplayLevel { get; }
	int MinPlayerLevel { get; }
	bool IsUpgradable { get; }
	bool NextUpgradeRank { get; }
	float UpgradeTime { get; }
	float UpgradeRestTimeSec { get; }
	/// <summary>
	/// Costs come both as plain ints split by currency and as Price objects from the methods below.
	/// </summary>
	int UpgradeSCCost { get; }
	int UpgradeHCCost { get; }
	int FastUpgradeHCCost { get; }
	int GetUpgradeSkipHCCost ();
	Price GetUpgradeCost ();
	Price GetUpgradeSkipCost ();
	Price GetUpgradeFastCost ();
	UpgradeType GetUpgradeType ();
	/// <summary>
	/// ClonePrevLevel and CloneNextLevel each return another IUpgradableItem for the adjacent
	/// level.
	/// </summary>
	IUpgradableItem ClonePrevLevel ();
	IUpgradableItem CloneNextLevel ();
}
