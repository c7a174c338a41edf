using System;

namespace MVCS.Services.Player
{
	/// <summary>
	/// Upgrades an item: starts, skips or speeds up its upgrade.
	/// </summary>
	public interface IUpgradeService
	{
		bool IsUpgrading(IUpgradableItem item);

		void StartUpgrade(IUpgradableItem item, string source, Action<IUpgradableItem> onResult);

		void SkipUpgrade(IUpgradableItem item, string source, Action<IUpgradableItem> onResult);

		bool TryToUpgradeFast(IUpgradableItem item);
	}
}
