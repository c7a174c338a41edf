/*
 * Drives the friends league tab in two steps: first fetch the friend list, then fetch scoreboard
 * entries for those friend ids and hand them to the panel. A null friend result shows the error
 * panel. An empty friend list skips the second request and shows an empty scoreboard. A failed
 * scoreboard request also shows an empty scoreboard rather than an error. Hiding releases both
 * holders, stops the division request and unsubscribes from season-reward mail.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using Game.Requests;
using GameUI;
using Scripts.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class LeagueFriendsTab : BaseUIScreenPart, IMailSubscriber<LeagueSeasonRewardMessage>
{
    [SerializeField]
    private LeagueFriendsPanel _mainPanel;
    [SerializeField]
    private GameObject _loadingPanel;
    [SerializeField]
    private GameObject _errorPanel;

    private CurrentDivisionRequest _leagueGetCurrentDivision;
    /// <summary>
    /// Holders for the two pending steps, both released when the tab hides.
    /// </summary>
    private Holder _getScoreboardHolder;
    private Holder _getFriendsHolder;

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
        Holder.SafeRelease(ref _getFriendsHolder);
        Holder.SafeRelease(ref _getScoreboardHolder);
        Request.Stop(ref _leagueGetCurrentDivision);
        MailMessenger.Unsubscribe(this);

        base.OnHideActions();
    }

    public void OnRefreshButtonClick()
    {
        DoRequest();
    }

    public void MailReceived(LeagueSeasonRewardMessage message)
    {
        if (MenuContext.LeagueManager.HasSeasonReward())
        {
            DoRequest();
        }
    }

    private void DoRequest()
    {
        // A new friends fetch starts only when SafeCheck on the friends holder returns false;
        // otherwise the call does nothing.
        if (!_getFriendsHolder.SafeCheck())
        {
            HideAll();
            _loadingPanel.SetActive(true);
            _getFriendsHolder = MenuContext.FriendsManager.GetFriends(GetFriendsSuccess);
        }
    }

    private void GetFriendsSuccess(Dictionary<string, SocialFriendInfo> friends)
    {
        if (friends == null)
        {
            ShowError();
        }
        else if (friends.Count == 0)
        {
            // With no friends, the second request is skipped and an empty scoreboard goes straight
            // to the success path.
            GetScoreboardForPlayersSuccess(new DivisionScoreboard());
        }
        else
        {
            // Friend ids are the dictionary keys, and success and failure both end on the main
            // panel.
            _getScoreboardHolder = MenuContext.LeagueManager.GetScoreboardForPlayers(friends.Keys.ToList(), GetScoreboardForPlayersSuccess, GetScoreboardForPlayersFail);
        }
    }

    private void GetScoreboardForPlayersSuccess(DivisionScoreboard scores)
    {
        HideAll();
        _mainPanel.gameObject.SetActive(true);
        _mainPanel.Setup(scores);
    }

    /// <summary>
    /// Failure is shown as an empty scoreboard, so the panel's no-friends state appears instead of
    /// the error panel.
    /// </summary>
    private void GetScoreboardForPlayersFail(int code, ResponseError responseError, ErrorMessage message)
    {
        HideAll();
        _mainPanel.gameObject.SetActive(true);
        _mainPanel.Setup(new DivisionScoreboard());
    }

    private void ShowError()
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
