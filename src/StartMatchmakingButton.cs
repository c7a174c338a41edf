/*
 * Starts matchmaking from a button. It first refreshes the player's matchmaking level, then either
 * lets the player pick a game type and modes in a popup or uses every available mode. It then
 * stores the analytics source and opens the matchmaking screen.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;

public class StartMatchmakingButton : MonoBehaviour
{
    [SerializeField]
    private Button _button;
    [SerializeField]
    private string _mmAnalyticsSource;

    public Button Button => _button;

    public void StartMatch()
    {
        Player.UpdatePlayerMatchmakingLevel();

        if (MenuContext.AvailableModesService.NeedChooseGameMode) {
            // Nothing is stored until the popup callback runs with the chosen type and modes.
            GameUI.ChooseGameModePopup.Create((type, modes) => {
                Game.Core.ApplicationContext.RuntimeStorageService.MatchMakingAnalyticsSource = _mmAnalyticsSource;
                Game.Core.MenuContext.MatchmakingController.GameType = type;
                Game.Core.MenuContext.MatchmakingController.GameModes = modes;
                GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.Matchmaking);
            });
        } else {
            Game.Core.ApplicationContext.RuntimeStorageService.MatchMakingAnalyticsSource = _mmAnalyticsSource;
            // GameType is set only in the popup path; this path leaves it as it was.
            Game.Core.MenuContext.MatchmakingController.GameModes = Game.Core.MenuContext.AvailableModesService.AvailableGameModes;
            GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.Matchmaking);
        }
    }
}
