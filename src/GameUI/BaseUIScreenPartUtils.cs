/*
 * Handles an upgrade button click. If the item has a next rank and is the controller's current
 * upgrade, that upgrade is skipped behind a loading splash and an upgrade follows on success.
 * Otherwise the item is upgraded directly with the caller's source. After a skip, the fixed source
 * "Hangar/quick_panel" is used instead of the caller's.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;

namespace GameUI
{
    public class BaseUIScreenPartUtils
    {
        public static void OnUpgradeButtonClicked(IUpgradableItem upgradableItem, string source)
        {
            if (upgradableItem.NextUpgradeRank && MenuContext.UpgradeController.CurrentUpgrade != null 
                && MenuContext.UpgradeController.CurrentUpgrade.Id == upgradableItem.Id)
            {
                MenuContext.CoreGameUI.ShowLoadingSplash();
                // The skip is applied to the controller's current upgrade object, and the success
                // callback receives the resulting item.
                MenuContext.UpgradeController.SkipUpgrade(MenuContext.UpgradeController.CurrentUpgrade, "Hangar/quick_panel", item =>
                {
                    MenuContext.CoreGameUI.HideLoadingSplash();
                    // When the level before the result has no next rank, the earlier level is
                    // upgraded with startWithAnimation set.
                    var itemToUpgrade = item.ClonePrevLevel();
                    if (itemToUpgrade.NextUpgradeRank)
                    {
                        MenuContext.UpgradeController.Upgrade(item, "Hangar/quick_panel");
                    }
                    else
                    {
                        MenuContext.UpgradeController.Upgrade(itemToUpgrade, "Hangar/quick_panel", startWithAnimation: true);
                    }
                }, (status, code, message) =>
                {
                    MenuContext.CoreGameUI.HideLoadingSplash();
                    // A blocked-user error only hides the splash; any other failure also shows the
                    // localized skip-upgrade error.
                    if (code != ResponseError.UserBlocked)
                        ErrorPopup.Create(Localization.GetText("error/skip_upgrade"));
                });
            }
            else
            {
                MenuContext.UpgradeController.Upgrade(upgradableItem, source);
            }
        }
    }
}
