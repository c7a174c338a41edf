/*
 * Row for clan invites and join requests. RefreshField first hides every child of the container.
 * Request and Invite rows then enable the background and one left icon, and fill the target
 * player's name, level, score and creation date. That icon is the rejected icon when the status is
 * Rejected, otherwise the request or invite icon. Title rows show only the title text, and any
 * other type stays fully hidden.
 */
using UnityEngine;
using UnityEngine.UI;

using BattleMechs.Client.Api.V1.Clans;

public class ClanInviteRequestListElement : ClanListElementBase
{
    [SerializeField]
    protected Image
        LeftSideIconRequest,
        LeftSideIconInvite,
        LeftSideIconRejected;

    [SerializeField]
    protected Text RowTitle;
    [SerializeField]
    protected Text DateTimeLabel;
    [SerializeField]
    protected Image LevelIcon;
    [SerializeField]
    protected Text LevelLabel;
    [SerializeField]
    private GameObject _namePanel;

    private Image _background;

    protected override void Awake()
    {
        _background = GetComponent<Image>();
        base.Awake();
    }
    
    protected override void RefreshField()
    {
        // Hiding everything first lets each case turn on only what it needs, which matters when a
        // row is refreshed with a different type.
        HideContent();
        switch (ElementType)
        {
            case ClanListElementType.Request:
                _background.enabled = true;
                if (InviteRequest.Status == ClanMembershipStatus.Rejected)
                {
                    LeftSideIconRejected.gameObject.SetActive(true);
                }
                else
                {
                    LeftSideIconRequest.gameObject.SetActive(true);
                }
                setupInviteRequestRow();
                break;
            case ClanListElementType.Invite:
                _background.enabled = true;
                if (InviteRequest.Status == ClanMembershipStatus.Rejected)
                {
                    LeftSideIconRejected.gameObject.SetActive(true);
                }
                else
                {
                    LeftSideIconInvite.gameObject.SetActive(true);
                }
                setupInviteRequestRow();
                break;
            case ClanListElementType.Title:
                _background.enabled = false;
                RowTitle.gameObject.SetActive(true);
                RowTitle.text = Title;
                break;
            default:
                HideContent();
                break;
        }
    }

    private void setupInviteRequestRow()
    {
        NameLabel.gameObject.SetActive(true);
        DateTimeLabel.gameObject.SetActive(true);
        ScoreIcon.gameObject.SetActive(true);
        ScoreLabel.gameObject.SetActive(true);
        LevelIcon.gameObject.SetActive(true);
        BlueArrow.gameObject.SetActive(true);
        _namePanel.gameObject.SetActive(true);

        // Level, name and score all come from InviteRequest.PlayerTarget; the score is the
        // previous week's activity score formatted by UIUtils.
        LevelLabel.text = InviteRequest.PlayerTarget.Level.ToString();
        NameLabel.text = InviteRequest.PlayerTarget.Name;
        int scores = InviteRequest.PlayerTarget.ActivityScores.PreviousWeekScores; 
        ScoreLabel.text = UIUtils.GetStringForScores(scores);
        DateTimeLabel.text = DateTimeConverter.CulturalStyle(InviteRequest.CreatedDate);
        // Row opacity alternates through the base SetTransparency: alpha 0.3 for odd rows, 0.5 for
        // even.
        SetTransparency(ClanElementData.IsOdd);
    }
}
