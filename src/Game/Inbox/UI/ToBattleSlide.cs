/*
 * YouTube-style slide whose action opens the matchmaking screen with the analytics source
 * "ToBattle". If a game mode must be chosen, a popup is shown, and its callback applies the chosen
 * type and modes before showing the screen. Otherwise all available modes are used.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Core;
using GameUI;

namespace Game.Inbox.UI
{
    public class ToBattleSlide : YouTubeSlide
    {
        private string _source = "ToBattle";
        public void GoToMatching()
        {
            if (MenuContext.AvailableModesService.NeedChooseGameMode)
            {
                ChooseGameModePopup.Create(
                    (GameType type, System.Collections.Generic.List<GameMode> modes) =>
                    {
                        ApplicationContext.RuntimeStorageService.MatchMakingAnalyticsSource = _source;
                        MenuContext.MatchmakingController.GameType = type;
                        MenuContext.MatchmakingController.GameModes = modes;
                        UIScreen.Show(ScreensManager.Screens.Matchmaking, null);
                    },
                    false);
            }
            else
            {
                ApplicationContext.RuntimeStorageService.MatchMakingAnalyticsSource = _source;
                // This path does not set GameType, so the controller keeps whatever type it
                // already had.
                MenuContext.MatchmakingController.GameModes = MenuContext.AvailableModesService.AvailableGameModes;
                UIScreen.Show(ScreensManager.Screens.Matchmaking, null);
            }
        }
    }
}
