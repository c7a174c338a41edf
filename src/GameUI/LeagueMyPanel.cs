/*
 * Shows the player's own division view. Setup asks the league manager for the player's season
 * state, then shows the champion panel for a Normal-state player in the CHAMPION league or the
 * challenge panel otherwise. It then fills the header and rebuilds the member list from the
 * division scoreboard with the same reuse-or-instantiate scheme as the other league lists. The
 * stored entry is handed to the help popup opened by OnQuestionClick.
 */
using BattleMechs.Client.Api.V1.Leagues;
using System.Collections.Generic;
using UnityEngine;


namespace GameUI
{
	public class LeagueMyPanel : MonoBehaviour
	{
		[SerializeField]
		private RectTransform	_scoreboardContent;
		[SerializeField]
		private LeagueHeaderElement	_myHeader;
		[SerializeField]
		private LeagueChallengeElement	_challengePanel;
		[SerializeField]
		private LeagueChampionElement	_championPanel;
			
		/// <summary>
		/// Set by Setup; until then it is null, which is what OnQuestionClick would pass to the
		/// popup.
		/// </summary>
		private ScoreboardEntry	_scoreboardEntry;
		
		private const string	ChampionLeagueName		= "CHAMPION";
		private const string	MyListElementPrefabPath = "UI/ListElements/League/LeagueMemberListElement";
		
		public void Setup(DivisionScoreboard divisionScoreboard, ScoreboardEntry scoreboardEntry)
		{
			_scoreboardEntry				= scoreboardEntry;
            _scoreboardEntry	            = scoreboardEntry;
            LeagueManager.PlayerSeasonState showChallengeState = Game.Core.MenuContext.LeagueManager.GetSeasonState(_scoreboardEntry);
			// Both conditions are required: a CHAMPION-league player in any state other than
			// Normal still gets the challenge panel, which receives that state.
			if (showChallengeState == LeagueManager.PlayerSeasonState.Normal &&
				ChampionLeagueName.Equals(_scoreboardEntry.Division.League))
			{
				_championPanel.Setup(_scoreboardEntry);
				_championPanel.gameObject.SetActive(true);
                _challengePanel.gameObject.SetActive(false);
			}
			else
			{
				_challengePanel.Setup(_scoreboardEntry, showChallengeState);
				_challengePanel.gameObject.SetActive(true);
				_championPanel.gameObject.SetActive(false);
			}
			_myHeader.Setup(_scoreboardEntry);
		    FillList(divisionScoreboard.Scoreboard, _scoreboardContent, MyListElementPrefabPath);
		}

		public void OnQuestionClick()
		{
			LeagueListPopup.Create(Game.Core.MenuContext.LeagueManager.Leagues, _scoreboardEntry);
		}
		
		/// <summary>
		/// Virtual so a subclass can change how rows are built. A null list clears all rows;
		/// otherwise surplus rows are destroyed, existing ones are reused and missing ones are
		/// instantiated under rect.
		/// </summary>
		protected virtual void	FillList(List<ScoreboardEntry> scores, RectTransform rect, string prefabPath)
		{
			if(scores == null)
			{
				foreach (RectTransform rectTransform in rect)
					Destroy(rectTransform.gameObject);
				return;
			}
			int winMoreCount = 1;
				   
			//удаляем из контента лишние элементы
			for (int childIndex = rect.childCount - 1; childIndex >= scores.Count; childIndex--)
				Destroy(rect.GetChild(childIndex).gameObject);
				   
			for (int i = 0; i < scores.Count; i++)
			{
				LeagueBaseListElement	listElement	= null;
				//используем уже существующие элементы если они были созданы
				if (i < rect.childCount)
				{
					listElement	= rect.GetChild(i).GetComponent<LeagueBaseListElement>();
				}
				else
				{
					GameObject	newGO	= UIUtils.InstantinateElement(prefabPath);
					if(newGO != null)
					{
						newGO.transform.SetParent(rect, false);
						listElement	= newGO.GetComponent<LeagueBaseListElement>();
					}
				}
                   
				// A row whose object lacks the component is skipped without using up a position
				// number.
				if(listElement != null)
				{
					listElement.Setup(winMoreCount, scores[i]);
					++winMoreCount;
				}
			}
		}
	}
}
