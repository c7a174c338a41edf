/*
 * Fills a league panel for one of three season states. Normal shows the next division's entry
 * score and reward status on the nothing panel. A promotion or demotion challenge shows the
 * requirement and the games left on the challenge panel. Both panels are hidden first, and then
 * the panel for the given state is turned on. A common block then sets the division name, the icon
 * and the soft, hard and Wp reward labels from whichever division the state chose.
 */
using BattleMechs.Client.Api.V1.Leagues;
using Game.Core;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class LeagueChallengeElement : MonoBehaviour
	{
		[SerializeField]
		private GameObject _nothingPanel;

		[SerializeField]
		private GameObject _challengePanel;

		//nothing panel
		[SerializeField]
		private Text _leagueName;

		[SerializeField]
		private LeagueIcon _leagueArt;

		[SerializeField]
		private Text[] _rewardSc;

		[SerializeField]
		private Text[] _rewardHc;

		[SerializeField]
		private Text[] _rewardWp;

		[SerializeField]
		private Text _challengeStart;

		[SerializeField]
		private Text _challengeHint;

		//promotion\demotion panel
		[SerializeField]
		private Text _challengeRequirement;

		[SerializeField]
		private Text _battleCounter;

		[SerializeField]
		private GameObject _challengeReward;

		[SerializeField]
		private GameObject _nothingReward;

		[SerializeField]
		private GameObject _challengeRewardAlreadyIssued;

		[SerializeField]
		private GameObject _nothingRewardAlreadyIssued;

		private const string TestBattleNextSquadronTag = "league/test_battle_next_squadron";
		private const string TestDemotionTextTag = "league/test_demotion_text";
		private const string TestTextNextSquadronTag = "league/test_text_next_squadron";

		private void OnDestroy()
		{
			_leagueArt = null;
		}

		/// <summary>
		/// If state matches none of the cases, info stays null. The name and icon are still set
		/// from null, and the icon then shows its fallback. The reward labels are left as they
		/// were.
		/// </summary>
		public void Setup(ScoreboardEntry scoreboard, LeagueManager.PlayerSeasonState state)
		{
			DivisionInfo info = null;
			_nothingPanel.SetActive(false);
			_challengePanel.SetActive(false);
			//panel init
			switch (state)
			{
				case LeagueManager.PlayerSeasonState.Normal:
					info = MenuContext.LeagueManager.NextDivision(scoreboard);
					// A reward counts as issued when all three amounts are null. It counts as zero
					// only when all three equal 0.
					bool fetchedRewardNormal = IsRewardIssued(info);
					bool normalZero = IsZeroReward(info);

					_challengeStart.text = UIUtils.GetFormattedStringForMoney(info.ScoresStart);

					// The pending marker shows only when the reward is neither issued nor zero.
					// For example, soft 100, hard null and Wp 0 give issued false and zero false,
					// so the marker shows.
					_nothingReward.SetActive(!fetchedRewardNormal && !normalZero);
					_nothingRewardAlreadyIssued.SetActive(fetchedRewardNormal);

					_nothingPanel.SetActive(true);
					break;
				case LeagueManager.PlayerSeasonState.ChallengeIncrease:
					info = scoreboard.ChangeDivision.TargetDivision;
					bool fetchedRewardChallengeInc = IsRewardIssued(info);
					bool challengeIncZero = IsZeroReward(info);

					_challengeHint.text = Localization.GetText(TestTextNextSquadronTag);
					_challengeRequirement.text = UIUtils.GetFormattedStringForMoney(info.ScoresStart);
					// Rich-text tags put the remaining game count on its own line, in white at
					// size 24, below the localized label.
					_battleCounter.text = Localization.GetText(TestBattleNextSquadronTag)+
						"\n<size=24><color=#ffffff>"+
						scoreboard.ChangeDivision.GamesToChange.ToString() + 
						"</color></size>";

					_challengeReward.SetActive(!fetchedRewardChallengeInc && !challengeIncZero);
					_challengeRewardAlreadyIssued.SetActive(fetchedRewardChallengeInc);


					_challengePanel.SetActive(true);
					break;
				case LeagueManager.PlayerSeasonState.ChallengeDecrease:
					info = scoreboard.ChangeDivision.TargetDivision;

					// A demotion never shows a reward. Both reward markers are hidden, and the
					// reward's CanvasGroup is made fully transparent.
					_challengeReward.SetActive(false);
					_challengeReward.GetComponent<CanvasGroup>().alpha = 0;
					_challengeRewardAlreadyIssued.SetActive(false);

					_challengeHint.text = Localization.GetText(TestDemotionTextTag);
					// Unlike promotion, the requirement shown is the start score of the player's
					// current division, not the target's.
					_challengeRequirement.text = UIUtils.GetFormattedStringForMoney(scoreboard.Division.ScoresStart);
					_battleCounter.text = 
						Localization.GetText(TestBattleNextSquadronTag) +
						"\n<size=24><color=#ffffff>" +
						scoreboard.ChangeDivision.GamesToChange.ToString() + 
						"</color></size>";

					_challengePanel.SetActive(true);
					break;
			}

			//common block
			_leagueName.text = LeagueLocUtils.GetDivisionLocalizationString(info);
			_leagueArt.SetDivision(info);

			if (info == null)
				return;

			SetRewardLabel(_rewardSc, info.RewardSoft);
			SetRewardLabel(_rewardHc, info.RewardHard);
			SetRewardLabel(_rewardWp, info.RewardWp);
		}

		private void SetRewardLabel(Text[] labels, int? reward)
		{
			foreach (var rewardSc in labels)
			{
				// A null or non-positive reward hides each label's parent object; otherwise the
				// formatted amount is written. Nothing in this method reactivates a parent that
				// was hidden earlier.
				if (reward == null || (reward.HasValue && reward.Value <= 0))
				{
					rewardSc.gameObject.transform.parent.gameObject.SetActive(false);
				}
				else
				{
					rewardSc.text = UIUtils.GetFormattedStringForMoney(reward.Value);
				}
			}
		}

		private bool IsRewardIssued(DivisionInfo divisionInfo)
		{
			// A division whose three reward amounts are all null is treated as already issued.
			return (!divisionInfo.RewardHard.HasValue && 
				!divisionInfo.RewardSoft.HasValue && 
				!divisionInfo.RewardWp.HasValue);
		}

		private bool IsZeroReward(DivisionInfo divisionInfo)
		{
			// These are nullable comparisons, so a null amount does not equal 0 and any null makes
			// the result false.
			return (divisionInfo.RewardHard == 0 && divisionInfo.RewardSoft == 0 && divisionInfo.RewardWp == 0);
		}
	}
}
