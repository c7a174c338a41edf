/*
 * Fills one clan member row from ClanPlayerProfileWrapperData: level, clan abbreviation with name,
 * last week's score, tag, league data when leagues are available, and a Facebook name that arrives
 * through a callback. RefreshField drives all of it. SetupFbInfo keeps its friends lookup and
 * Facebook info request in the two Holder fields and releases both before each new attempt and
 * again on disable. The profile icon and the header click both read CanShowProfileScreen, so
 * neither leads to the profile while matchmaking is on screen.
 */
using UnityEngine;
using System.Collections.Generic;
using Solvovel.App.Utils.Extensions;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using GameUI;
using Game.Core;
using Game.Common;
using Game.Localization;

using Holder = Game.Core.Holder;

public class ClanMemberListElementSingle : ClanListElementBase
{
    [SerializeField] private UnityEngine.UI.Text BattleTag;

    [SerializeField] private UnityEngine.UI.Text LevelLabel;

    // Old Style
    [SerializeField] private UnityEngine.UI.Text LevelLabelOldStyle;

    [SerializeField] private UnityEngine.GameObject FacebookPanel;
    [SerializeField] private UnityEngine.UI.Text FacebookName;
    [SerializeField] private UnityEngine.GameObject LeaguePanel;
    [SerializeField] private LeagueIcon LeagueArt;
    [SerializeField] private UnityEngine.UI.Text LegendaryPoints;
    [SerializeField] private UnityEngine.UI.Text Points;
    [SerializeField] private GameObject _profileIcon;

    private Holder _fbInfoRequest;
    private Holder _getFriendsRequest;

    /// <summary>
    /// False only while the current screen is a MatchmakingScreen; the icon visibility in
    /// RefreshField and OnHeaderClick both read it, so they stay in step.
    /// </summary>
    private bool CanShowProfileScreen
    {
        get
        {
            var currentScreen = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen;
            return !(currentScreen is MatchmakingScreen);
        }
    }

    public void CopyPlayerIDToClipboard()
    {
        UIUtils.CopyIDToClipboard(ClanPlayerProfileWrapperData.Player.Tag);
    }

    protected override void RefreshField()
    {
        
        // Both level labels get the same text, so the level shows whichever style is active.
        LevelLabelOldStyle.text = LevelLabel.text = ClanPlayerProfileWrapperData.Player.Level.ToString();

        // With clan abbreviation "ABC" and name "Rex" the label becomes "[ABC] Rex"; with no clan
        // the abbreviation stays empty and the label is " Rex".
        string abbreviation = string.Empty;
        if (ClanPlayerProfileWrapperData.Clan != null)
        {
            abbreviation = string.Format("[{0}]", ClanPlayerProfileWrapperData.Clan.Details.Abbreviation);
        }
        SetupFbInfo();
        NameLabel.text = string.Format("{0} {1}", abbreviation, ClanPlayerProfileWrapperData.Player.Name);
        var score = ClanPlayerProfileWrapperData.Player.ActivityScores.PreviousWeekScores;
        ScoreLabel.text = UIUtils.GetStringForScores(score);
        BattleTag.text = ClanPlayerProfileWrapperData.Player.Tag;

        // Hidden first because ShowLeagueData only ever switches it on, so a row refreshed for a
        // player without league data does not keep earlier league data.
        LeaguePanel.SetActive(false);
        if (MenuContext.LeagueManager.IsLeagueAvailable())
        {
            ShowLeagueData(ClanPlayerProfileWrapperData.Player.League);
        }
        _profileIcon.TrySetActive(CanShowProfileScreen);
    }
    /// <summary>
    /// Nothing is shown when the player has no league or division; the panel is only switched on
    /// here, and is hidden by the caller beforehand.
    /// </summary>
    void ShowLeagueData(PlayerLeague playerLeague)
    {
        if (playerLeague == null || playerLeague.Division == null)
            return;
        LeaguePanel.SetActive(true);
        LeagueArt.SetDivision(playerLeague.Division);
        LegendaryPoints.text = playerLeague.LegendaryTrophies.ToString();
        Points.text = playerLeague.Scores.ToString();
    }

    private void SetupFbInfo()
    {
        var member = ClanPlayerProfileWrapperData.Player;
        // Dropping pending requests and blanking the name before the checks means an early return
        // leaves the Facebook panel hidden rather than showing an earlier name.
        ReleaseHolders();
        SetFbName(null);
        if (MenuContext.FacebookViralService == null || !Facebook.Unity.FB.IsLoggedIn || string.IsNullOrEmpty(member.FacebookId))
        {
            return;
        }
        var playerFbId = member.FacebookId;
        var wasNotAckd = Player.serverCustomParamsData.playerFacebookNameShowToAll;
        // The name is requested at once when the server flag held in wasNotAckd is set or the
        // member is the local player; otherwise only after the friends list confirms the member.
        if (wasNotAckd || string.Equals(member.Id, Player.id))
        {
            _fbInfoRequest = MenuContext.FacebookViralService.RequestFbInfoById(playerFbId, SetFbName);
        }
        else
        {
            _getFriendsRequest = MenuContext.FriendsManager.GetFriends(infos =>
            {
                // The friends map is keyed by player Id; a member not in it gets no Facebook
                // request, so the panel stays hidden.
                if (infos.ContainsKey(member.Id))
                {
                    _fbInfoRequest = MenuContext.FacebookViralService.RequestFbInfoById(playerFbId, SetFbName);
                }
            });
        }
    }

    public override void OnHeaderClick()
    {
        if (CanShowProfileScreen)
        {
            // player_id is always sent; player_store is added only when the row's Store is
            // non-empty.
            var arguments = new Dictionary<string, string>{ { "player_id", ClanPlayerProfileWrapperData.Player.Id } };
            if (!string.IsNullOrEmpty(ClanPlayerProfileWrapperData.Store))
            {
                arguments.Add("player_store", ClanPlayerProfileWrapperData.Store);
            }
            UIScreen.Show(ScreensManager.Screens.Profile, arguments);
        }

        // The base handler runs whether or not the profile screen was opened.
        base.OnHeaderClick();
    }

    private void SetFbName(FacebookUserInfo info)
    {
        if (FacebookPanel == null)
        {
            return;
        }
        // A null info or an empty name hides the panel and clears the text, the same state
        // SetupFbInfo sets before any lookup.
        var name = info != null ? info.Name : string.Empty;
        if (!string.IsNullOrEmpty(name))
        {
            FacebookPanel.SetActive(true);
            FacebookName.text = name;
        }
        else
        {
            FacebookPanel.SetActive(false);
            FacebookName.text = string.Empty;
        }
    }

    private void ReleaseHolders()
    {
        Holder.SafeRelease(ref _fbInfoRequest);
        Holder.SafeRelease(ref _getFriendsRequest);
    }

    protected override void OnDisable()
    {
        ReleaseHolders();
        base.OnDisable();
    }
}
