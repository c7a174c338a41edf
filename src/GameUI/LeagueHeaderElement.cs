/*
 * Header for the player's current division. Setup writes the name, the icon, the score range and
 * the progress through the division. While the component is enabled, a coroutine rewrites the
 * season countdown text once a second until the countdown goes negative.
 */
using System.Collections;
using BattleMechs.Client.Api.V1.Leagues;
using Game.Core;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace GameUI
{
	public class LeagueHeaderElement : MonoBehaviour
	{
		[SerializeField]
		private Text _leagueName;

		[SerializeField]
		private Text _ratingRange;

		[SerializeField]
		private Text _timer;

		[SerializeField]
		private LeagueIcon _leagueArt;

		//rating
		[SerializeField]
		private Slider _progressSlider;

		[SerializeField]
		private Text _progressValue;

		[SerializeField]
		private string _rangeFormat;

		[SerializeField]
		private string _progressFormat;

		private const string InsetMyLeagueTimerTag = "league/inset_my_league_timer";

		public void Setup(ScoreboardEntry score)
		{
			if (score != null)
			{
				_leagueName.text = LeagueLocUtils.GetDivisionLocalizationString(score.Division);
				_leagueArt.SetDivision(score.Division);
				_ratingRange.text = string.Format(_rangeFormat, score.Division.ScoresStart, score.Division.ScoresEnd);
				// Progress is the share of the division range already covered. With start 1000,
				// end 1500 and 1200 scores, (1200 - 1000) / (1500 - 1000) gives 0.4. The float
				// cast keeps the division from truncating to an integer.
				_progressSlider.value = (float) (score.Scores - score.Division.ScoresStart) / (score.Division.ScoresEnd - score.Division.ScoresStart);
				_progressValue.text = string.Format(_progressFormat, score.Scores, score.Division.ScoresEnd);
			}
		}

		private void OnDestroy()
		{
			_leagueArt = null;
		}

		private void OnEnable()
		{
			StartCoroutine(TimerCoroutine());
		}

		private void OnDisable()
		{
			StopCoroutine(TimerCoroutine());
		}

		private IEnumerator TimerCoroutine()
		{
			// The loop ends once SeasonCountdown returns a negative value, and the last text
			// written stays on screen.
			while (MenuContext.LeagueManager.SeasonCountdown() >= 0)
			{
				_timer.text = Localization.GetFormattedText(InsetMyLeagueTimerTag, false, UIUtils.GetStringForSeconds(MenuContext.LeagueManager.SeasonCountdown()));
				yield return new WaitForSeconds(1.0f);
			}
		}
	}
}
