/*
 * Shows the player's result from the season that just ended: the previous division's name and
 * icon, the games left to change division, and the hard, soft and wp end rewards. It also runs a
 * countdown label refreshed every second while the object is enabled. Its buttons open matchmaking
 * or the league help popup, as in the qualification panel.
 */
using BattleMechs.Client.Api.V1.Leagues;
using Game.Core;
using Game.Localization;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace GameUI
{
    public class LeagueSeasonEndPanel : MonoBehaviour
    {
        [SerializeField]
        private LeagueIcon _leagueIcon;
        [SerializeField]
        private Text _leagueName;
        [SerializeField]
        private Text _rewardHc;
        [SerializeField]
        private Text _rewardSc;
        [SerializeField]
        private Text _rewardWp;
        [SerializeField]
        private Text _battleCounter;
        [SerializeField]
        private Text _timer;

        private ScoreboardEntry _scoreboardEntry;

        public void Setup(DivisionScoreboard scores)
        {
            gameObject.SetActive(true);

            _scoreboardEntry = MenuContext.LeagueManager.FindPlayerInScoreboard(Player.id, scores);

            _leagueName.text = LeagueLocUtils.GetDivisionLocalizationString(_scoreboardEntry.PreviousDivision);
            _leagueIcon.SetDivision(_scoreboardEntry.PreviousDivision);
            _battleCounter.text = _scoreboardEntry.ChangeDivision.GamesToChange.ToString();
            // A null amount leaves its label empty but visible, while a non-null amount of zero or
            // less hides the label's parent row. For example, Hard=0 hides the hard row, Hard=null
            // shows an empty label, and Hard=250 shows 250 formatted as money.
            _rewardHc.text = _scoreboardEntry.PreviousSeasonEndReward.Hard != null ? UIUtils.GetFormattedStringForMoney(_scoreboardEntry.PreviousSeasonEndReward.Hard.Value) : string.Empty;
            if(_scoreboardEntry.PreviousSeasonEndReward.Hard != null && _scoreboardEntry.PreviousSeasonEndReward.Hard <= 0)
                _rewardHc.gameObject.transform.parent.gameObject.SetActive(false);
            // Same rule as for the hard reward, applied to the soft amount.
            _rewardSc.text = _scoreboardEntry.PreviousSeasonEndReward.Soft != null ? UIUtils.GetFormattedStringForMoney(_scoreboardEntry.PreviousSeasonEndReward.Soft.Value) : string.Empty;
            if(_scoreboardEntry.PreviousSeasonEndReward.Soft != null && _scoreboardEntry.PreviousSeasonEndReward.Soft <= 0)
                _rewardSc.gameObject.transform.parent.gameObject.SetActive(false);
            // Same rule again for the wp amount.
            _rewardWp.text = _scoreboardEntry.PreviousSeasonEndReward.Wp != null ? UIUtils.GetFormattedStringForMoney(_scoreboardEntry.PreviousSeasonEndReward.Wp.Value) : string.Empty;
            if(_scoreboardEntry.PreviousSeasonEndReward.Wp != null && _scoreboardEntry.PreviousSeasonEndReward.Wp <= 0)
                _rewardWp.gameObject.transform.parent.gameObject.SetActive(false);
        }

        public void OnGoBattleClick()
        {
            MenuContext.MatchmakingController.GameModes = MenuContext.AvailableModesService.AvailableGameModes;
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Matchmaking);
        }

        public void OnQuestionClick()
        {
            LeagueListPopup.Create(Game.Core.MenuContext.LeagueManager.Leagues, _scoreboardEntry);
        }
        
        private void OnDestroy()
        {
            _leagueIcon = null;
        }

        private void OnEnable()
        {
            // OnEnable fires when the object becomes active, for example through the
            // SetActive(true) at the start of Setup if it was inactive.
            StartCoroutine(TimerCoroutine());
        }

        private void OnDisable()
        {
            StopCoroutine(TimerCoroutine());
        }

        private IEnumerator TimerCoroutine()
        {
            // Loops while the countdown is zero or more; once it turns negative the coroutine ends
            // and the label keeps its last text. The countdown is read twice per tick, once for
            // the check and once for the text.
            while (MenuContext.LeagueManager.SeasonCountdown() >= 0)
            {
                _timer.text = Localization.GetFormattedText(InsetMyLeagueTimerTag, false, UIUtils.GetStringForSeconds(MenuContext.LeagueManager.SeasonCountdown()));
                // WaitForSeconds uses scaled game time, so the label updates once per scaled
                // second.
                yield return new WaitForSeconds(1);
            }
        }

        private const string InsetMyLeagueTimerTag = "league/inset_my_league_timer";
    }
}
