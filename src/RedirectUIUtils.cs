/*
 * Chooses the screen to show after the player rejoins or leaves play. If a duel or squad was
 * rejoined and is still valid, its screen opens. If it was lost, an error popup appears and then
 * the fallback screen. The fallback is the Inbox when an important news id is pending, and the
 * Garage otherwise.
 */
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Server;
using GameUI;
using Game.Core;
using Game.Localization;
using Game.Match;
using UnityEngine;

public static class RedirectUIUtils {
    public static void TryRedirectToDuel(bool rejoinedDuel) {
        if (rejoinedDuel) {
            if (DuelManager.HasValidDuel) {
                MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Duel, null);
                // The early return skips the garage fallback once the duel screen is shown.
                return;
            } else {
                DuelErrorPopup.CreateCommon();
            }
        }
        RedirectToGarage();
    }

    public static void TryRedirectToSquad(bool rejoinedSquad) {
        if (rejoinedSquad) {
            if (SquadManager.HasActiveSquad) {
                MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Squad, null);
                return;
            } else {
                // The squad manager's disband reason serves as the localization key, with a
                // default key when no reason is set.
                string locKey = string.IsNullOrEmpty(PlayerContext.SquadManager.ReasonOfDisband) ? "squad/dialogs_squaddead" : PlayerContext.SquadManager.ReasonOfDisband;
                ErrorPopup.Create(Localization.GetText(locKey), null, string.Empty);
            }
        }
        RedirectToGarage();
    }

    public static void RedirectToGarage() {
        if (!string.IsNullOrEmpty(MenuContext.NewsManager.ImportantNewsId)) {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Inbox, null);
        } else {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Garage, null);
        }
    }
}
