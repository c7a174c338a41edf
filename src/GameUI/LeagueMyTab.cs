/*
 * Drives the My League tab. Showing it subscribes to season-reward mail and starts a
 * current-division request; hiding it clears the panels, stops the request and unsubscribes. On
 * success the player is found in the scoreboard and the view is routed to the qualification panel
 * (not qualified, no previous division), the season-end panel (not qualified, with a previous
 * division) or the main panel. Failure shows the error panel. Every route hides all panels first,
 * so only one is visible at a time.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using Game.Requests;
using UnityEngine;

namespace GameUI
{
	public class LeagueMyTab : BaseUIScreenPart, IMailSubscriber<LeagueSeasonRewardMessage>
	{
		[SerializeField]
	    private LeagueMyPanel _mainPanel;
	    [SerializeField]
	    private LeagueQualificationPanel _qualificationPanel;
	    [SerializeField]
	    private LeagueSeasonEndPanel _seasonEndPanel;
		[SerializeField]
		private GameObject _loadingPanel;
		[SerializeField]
		private GameObject _errorPanel;
	    
		/// <summary>
		/// Kept so that a repeated DoRequest is ignored while one request is open, and so that
		/// hiding can stop it.
		/// </summary>
		private CurrentDivisionRequest _leagueGetCurrentDivision;

		protected override void OnShowActions()
		{
	        base.OnShowActions();
	        MailMessenger.Subscribe(this);

	        gameObject.SetActive(true);
			DoRequest();
		}
		
		protected override void OnHideActions()
		{
			HideAll();
			Request.Stop(ref _leagueGetCurrentDivision);
	        MailMessenger.Unsubscribe(this);

	        base.OnHideActions();
		}

	    /// <summary>
	    /// Refetches only when the manager reports a season reward; other messages of this type
	    /// change nothing.
	    /// </summary>
	    public void MailReceived(LeagueSeasonRewardMessage message)
	    {
	        if (MenuContext.LeagueManager.HasSeasonReward())
	        {
	            DoRequest();
	        }
	    }
	    
	    public void OnRefreshButtonClick()
		{
			DoRequest();
		}

		private void DoRequest()
		{
			// While a request is still open this is a no-op, so refresh clicks or mail during
			// loading do not stack requests.
			if(_leagueGetCurrentDivision == null || _leagueGetCurrentDivision.IsClosed())
			{
				HideAll();
				_loadingPanel.SetActive(true);
				_leagueGetCurrentDivision	= MenuContext.LeagueManager.GetCurrentDivisionScoreboard(GetCurrentDivisionScoreboardSuccess, GetCurrentDivisionScoreboardFail);
			}
		}
		
		private void GetCurrentDivisionScoreboardSuccess(DivisionScoreboard scores)
		{
			ScoreboardEntry currentPlayer = MenuContext.LeagueManager.FindPlayerInScoreboard(Player.id, scores);
			LeagueManager.PlayerSeasonState state = MenuContext.LeagueManager.GetSeasonState(currentPlayer);
			// Any state other than NotQualified falls through to the main panel.
			if (state == LeagueManager.PlayerSeasonState.NotQualified)
			{
				if (currentPlayer.PreviousDivision == null)
				{
					HideAll();
	                _qualificationPanel.Setup(scores);
				}
				else
				{
					HideAll();
					_seasonEndPanel.Setup(scores);
				}
				return;
			}
			HideAll();
			_mainPanel.gameObject.SetActive(true);
			_mainPanel.Setup(scores, currentPlayer);
		}
		
		/// <summary>
		/// Virtual so a subclass can handle failures differently; this version ignores the code and
		/// error details.
		/// </summary>
		protected virtual void GetCurrentDivisionScoreboardFail(int code, ResponseError responseError, ErrorMessage message)
		{
			HideAll();
			_errorPanel.SetActive(true);
		}

		private void HideAll()
		{
			_mainPanel.gameObject.SetActive(false);
		    _qualificationPanel.gameObject.SetActive(false);
	        _seasonEndPanel.gameObject.SetActive(false);
		    _loadingPanel.SetActive(false);
			_errorPanel.SetActive(false);
		}
	}
}
