/*
 * Shown while the player has not qualified yet. Setup finds the player's entry and shows how many
 * games are left before the division changes. Its buttons open matchmaking with all available
 * modes, or the league help popup for that entry.
 */
using BattleMechs.Client.Api.V1.Leagues;
using Game.Core;
using UnityEngine;
using UnityEngine.UI;


namespace GameUI
{
    public class LeagueQualificationPanel : MonoBehaviour
    {
        [SerializeField] 
        private Text _gamesForQualification;

        private ScoreboardEntry _scoreboardEntry;

        public void Setup(DivisionScoreboard scores)
        {
            gameObject.SetActive(true);

            _scoreboardEntry = MenuContext.LeagueManager.FindPlayerInScoreboard(Player.id, scores);
            _gamesForQualification.text = _scoreboardEntry.ChangeDivision.GamesToChange.ToString();
        }

        public void OnGoBattleClick()
        {
            // The available modes are assigned to matchmaking before the screen switch.
            MenuContext.MatchmakingController.GameModes = MenuContext.AvailableModesService.AvailableGameModes;
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Matchmaking);
        }

        public void OnQuestionClick()
        {
            LeagueListPopup.Create(Game.Core.MenuContext.LeagueManager.Leagues, _scoreboardEntry);
        }
    }
}
