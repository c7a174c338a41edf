/*
 * Row for a player in the clan member, player or friend lists, or a title row. RefreshField first
 * detaches the status handler from the previous wrapper and hides the type-specific icons. It then
 * fills the score according to the list type. Title rows stop early and show only text. All other
 * rows get a name with clan prefix, the level, a role icon and a live online indicator.
 */
using UnityEngine;
using UnityEngine.UI;

using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Api.V1.Clans;

public class ClanMemberListElement : ClanListElementBase
{
    [SerializeField]
    protected Image
        LeaderIcon,
        OfficerIcon,
        PrivateIcon,
        LevelIcon;
    [SerializeField]
    protected Text 
        LevelLabel;
    [SerializeField]
    protected Image
        EnemyIcon,
        AllyIcon;
    [SerializeField]
    private Text RowTitle;
    [SerializeField]
    private Image 
        FriendIcon,
        FacebookFriendIcon;
    [SerializeField]
    protected GameObject ScoreAndOnlineStatus;
    [SerializeField]
    protected Image
        LeftSideIconGreenPoint,
        LeftSideIconRedPoint;

    /// <summary>
    /// Removes the handler added on the last refresh from that refresh's wrapper; null when none is
    /// attached.
    /// </summary>
    private System.Action unsubscribeStatusChanged;

    protected override void RefreshField()
    {
        // Detaching first keeps a refreshed row from reacting to status changes of a player it no
        // longer shows.
        if (unsubscribeStatusChanged != null)
        {
            unsubscribeStatusChanged();
            unsubscribeStatusChanged = null;
        }
        RowTitle.gameObject.SetActive(false);
        FriendIcon.gameObject.SetActive(false);
        EnemyIcon.gameObject.SetActive(false);
        AllyIcon.gameObject.SetActive(false);
        FacebookFriendIcon.gameObject.SetActive(false);
        
        switch (ElementType)
        {
            case ClanListElementType.ClanMemberList:
                // Members show their last score while in this clan; the other list types show the
                // previous-week activity score.
                long scoresPreviousWeek = ClanPlayerProfileWrapperData.LastScoreWhileInMyClan;
                ScoreLabel.text = UIUtils.GetStringForScores(scoresPreviousWeek);
                break;
            case ClanListElementType.PlayerList:
                // WasTeamMate picks exactly one of the two icons: ally when true, enemy when
                // false.
                EnemyIcon.gameObject.SetActive(!ClanPlayerProfileWrapperData.WasTeamMate);
                AllyIcon.gameObject.SetActive(ClanPlayerProfileWrapperData.WasTeamMate);
                int scores = ClanPlayerProfileWrapperData.Player.ActivityScores.PreviousWeekScores;
                ScoreLabel.text = UIUtils.GetStringForScores(scores);
                break;
            case ClanListElementType.FriendList:
                // A non-zero Facebook bit in IdentityMask shows only the Facebook friend icon;
                // otherwise only the plain friend icon shows.
                bool facebookFriend = !((ClanPlayerProfileWrapperData.IdentityMask & FriendType.FacebookFriend) == 0);
                FriendIcon.gameObject.SetActive(!facebookFriend);
                FacebookFriendIcon.gameObject.SetActive(facebookFriend);
                int score = ClanPlayerProfileWrapperData.Player.ActivityScores.PreviousWeekScores;
                ScoreLabel.text = UIUtils.GetStringForScores(score);
                break;
            // Title rows return before the subscription below, so they leave no status handler
            // attached.
            case ClanListElementType.Title:
                HideContent();
                RowTitle.gameObject.SetActive(true);
                RowTitle.text = Title;
                base.GetComponent<Image>().enabled = false;
                return;
        }
        // Types without a case above also reach this point and get a full row, with the score
        // label left as it was.
        base.GetComponent<Image>().enabled = true;
        SetTransparency(ClanElementData.IsOdd);
        NameLabel.transform.parent.gameObject.SetActive(true);
        LevelLabel.transform.parent.gameObject.SetActive(true);
        ScoreAndOnlineStatus.gameObject.SetActive(true);
        ScoreIcon.gameObject.SetActive(true);
        ScoreLabel.gameObject.SetActive(true);
        PrivateIcon.gameObject.SetActive(false);
        LeaderIcon.gameObject.SetActive(false);
        OfficerIcon.gameObject.SetActive(false);

        LevelLabel.text = ClanPlayerProfileWrapperData.Player.Level.ToString();
        // The prefix comes from the player's own clan details when Clan is set, else from the
        // row's ClanData; abbreviation ABC and name Pilot give "[ABC] Pilot", and with no
        // abbreviation only the name shows.
        string clanPrefix = string.Empty;
        if (ClanPlayerProfileWrapperData.Clan != null)
        {
            if (ClanPlayerProfileWrapperData.Clan.Details.Abbreviation != null)
            {
                clanPrefix = string.Format("[{0}] ", ClanPlayerProfileWrapperData.Clan.Details.Abbreviation);
            }
        }
        else if (ClanData != null && ClanData.Abbreviation != null)
        {
            clanPrefix = string.Format("[{0}] ", ClanData.Abbreviation);
        }
        NameLabel.text = clanPrefix + ClanPlayerProfileWrapperData.Player.Name;

        // All role icons were hidden above, so at most one shows; roles other than Officer and
        // Owner get the member icon.
        switch (ClanPlayerProfileWrapperData.Role)
        {
            case ClanRole.Officer:
                if (OfficerIcon != null)
                    OfficerIcon.gameObject.SetActive(true);
                break;
            case ClanRole.Owner:
                if (LeaderIcon != null)
                    LeaderIcon.gameObject.SetActive(true);
                break;
            case ClanRole.Member:
                if (PrivateIcon != null)
                    PrivateIcon.gameObject.SetActive(true);
                break;
            default:
                if (PrivateIcon != null)
                    PrivateIcon.gameObject.SetActive(true);
                break;
        }

        // Subscribes to the current wrapper; the handler is removed again on the next refresh.
        var statusSource = ClanPlayerProfileWrapperData;
        statusSource.OnStatusChanged += toggleOnlineStatus;
        // The lambda captures this wrapper, so the handler is later removed from the same object
        // even after the row data has changed.
        unsubscribeStatusChanged = () => statusSource.OnStatusChanged -= toggleOnlineStatus;
        toggleOnlineStatus(ClanPlayerProfileWrapperData.Player.PlayerOnlineState); // to be sure the status is changed on initialize
    }

    protected void toggleOnlineStatus(PlayerOnlineState status)
    {
        // Rows with unassigned dots skip the indicator; otherwise green shows for every state but
        // Offline, and red only for Offline.
        if (LeftSideIconGreenPoint == null || LeftSideIconRedPoint == null)
            return;

        LeftSideIconGreenPoint.gameObject.SetActive(status != PlayerOnlineState.Offline);
        LeftSideIconRedPoint.gameObject.SetActive(status == PlayerOnlineState.Offline);
    }
}
