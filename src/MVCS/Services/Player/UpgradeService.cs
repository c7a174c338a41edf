/*
 * Adapts the menu's upgrade controller to IUpgradeService through explicit interface members, so
 * these methods can only be called through the interface. Starting and skipping handle failure the
 * same way. Each reports null to onResult, hides the loading splash, and shows a localized error
 * popup, except when the server code is COMMAND_IS_UNAVAILABLE. Callers must therefore treat a
 * null result as "no upgraded item".
 */
using BattleMechs.Client.Message;
using Game.Core;
using Game.Logs;
using Game.Localization;
using MVCS.Services;
using System;
using UnityEngine;

namespace MVCS.Services.Player
{
    public class UpgradeService : IUpgradeService
    {
        private const string ERROR_UPGRADE_KEY = "error/upgrade";
        private const string ERROR_SKIP_UPGRADE_KEY = "error/skip_upgrade";

        bool IUpgradeService.IsUpgrading(IUpgradableItem item)
        {
            return MenuContext.UpgradeController.IsUpgrading(item);
        }

        void IUpgradeService.StartUpgrade(IUpgradableItem item, string source, Action<IUpgradableItem> onResult)
        {
            // onResult is passed straight through as the success callback. The fourth argument
            // also reports null, so that path looks the same as a failure to the caller.
            MenuContext.UpgradeController.StartUpgrade(item, source, onResult, (status, code, message) =>
            {
                onResult(null);
                MenuContext.CoreGameUI.HideLoadingSplash();

                // A COMMAND_IS_UNAVAILABLE failure still reports null and hides the splash, but no
                // popup is shown.
                if (code != ResponseError.COMMAND_IS_UNAVAILABLE)
                {
                    GameUI.ErrorPopup.Create(Localization.GetText(ERROR_UPGRADE_KEY), null, string.Empty);
                }
            }, () => { onResult(null); });
        }

        void IUpgradeService.SkipUpgrade(IUpgradableItem item, string source, Action<IUpgradableItem> onResult)
        {
            MenuContext.UpgradeController.SkipUpgrade(item, source, i =>
            {
                MenuContext.CoreGameUI.HideLoadingSplash();
                onResult(i);
            }, (status, code, message) =>
            {
                onResult(null);
                MenuContext.CoreGameUI.HideLoadingSplash();

                if (code != ResponseError.COMMAND_IS_UNAVAILABLE)
                {
                    GameUI.ErrorPopup.Create(Localization.GetText(ERROR_SKIP_UPGRADE_KEY), null, string.Empty);
                }
            });
        }

        bool IUpgradeService.TryToUpgradeFast(IUpgradableItem item)
        {
            // The fast upgrade is started only when HasOtherUpgrade is true. A false return means
            // nothing was started.
            if (MenuContext.UpgradeController.HasOtherUpgrade(item))
            {
                MenuContext.UpgradeController.UpgradeFast(item);
                return true;
            }

            return false;
        }
    }
}
