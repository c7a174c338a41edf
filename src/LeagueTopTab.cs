/*
 * Drives the top league tab. Showing it starts a top-division request unless one is still open.
 * Success hands the scoreboard to the top panel, failure shows the error panel, and hiding clears
 * every panel and stops the request. Each outcome hides all panels first, so only one is visible.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;
using Game.Requests;
using GameUI;
using UnityEngine;

public class LeagueTopTab : BaseUIScreenPart
{
	[SerializeField]
	private LeagueTopPanel _mainPanel;
	[SerializeField]
	private GameObject _loadingPanel;
	[SerializeField]
	private GameObject _errorPanel;
	
	private TopDivisionRequest		_leagueGetTop;

	protected override void OnShowActions()
	{
		base.OnShowActions();
		gameObject.SetActive(true);
		DoRequest();
	}
	
	protected override void OnHideActions()
	{
		HideAll();
		Request.Stop(ref _leagueGetTop);
		base.OnHideActions();
	}

	public void OnRefreshButtonClick()
	{
		DoRequest();
	}

	private void DoRequest()
	{
		// A request that is not yet closed is left to finish, so repeated refresh clicks do not
		// start parallel requests.
		if(_leagueGetTop == null || _leagueGetTop.IsClosed())
		{
			HideAll();
			_loadingPanel.SetActive(true);
			_leagueGetTop				= Game.Core.MenuContext.LeagueManager.GetTopDivisionScoreboard(GetTopLeaderboardSuccess, GetTopLeaderboardFail);
		}
	}
	
	private void	GetTopLeaderboardSuccess(DivisionScoreboard scores)
	{
		HideAll();
		_mainPanel.gameObject.SetActive(true);
		_mainPanel.Setup(scores);
	}
	
	private void	GetTopLeaderboardFail(int code, ResponseError responseError, ErrorMessage message)
	{
		HideAll();
		_errorPanel.SetActive(true);
	}

	private void HideAll()
	{
		_mainPanel.gameObject.SetActive(false);
		_loadingPanel.SetActive(false);
		_errorPanel.SetActive(false);
	}
}
