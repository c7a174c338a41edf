/*
 * List row for a clan invite, a membership request or a section title. RefreshField hides every
 * child of the container first. It then turns on only what the row type needs: a status icon and
 * the clan details for requests and invites, or the title text for title rows. Any other type goes
 * to HideContent. The data it reads comes from the ClanListElementBase fields InviteRequest,
 * ElementData and Title.
 */
using BattleMechs.Client.Api.V1.Clans;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInviteRequestListElement : ClanListElementBase
{
    [SerializeField]
    protected Image LeftSideIconRequest;
    [SerializeField]
    protected Image LeftSideIconInvite;
    [SerializeField]
    protected Image LeftSideIconRejected;
    [SerializeField]
    protected Text RowTitle;
    [SerializeField]
    protected Text Participants;
    [SerializeField]
    protected Text DateTimeLabel;
    [SerializeField]
    protected Text ClanTag;
    [SerializeField]
    private Text _clanId;
    [SerializeField]
    private GameObject _namePanel;
              
    protected override void RefreshField()
    {
        if (_container == null)
        {
            return;
        }

        // Hiding every child first means only the parts switched on below stay visible, whatever
        // the row showed before.
        for (var i = 0; i < _container.childCount; i++)
        {
            _container.GetChild(i).gameObject.SetActive(false);
        }

        switch (ElementType)
        {
            case ClanListElementType.Request:
                // A rejected request shows the rejected icon in place of the request icon. The
                // same rule applies to invites below.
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
                // Title rows hide the row's own background Image, so only the title text shows.
                GetComponent<Image>().enabled = false;

                RowTitle.gameObject.SetActive(true);
                RowTitle.text = Title;
                break;
            default:
                HideContent();
                break;
        }           
    }

    void setupInviteRequestRow()
    {
        SetTransparency(ElementData.IsOdd);
        // The name label's parent is switched on too, because the loop above hid it along with the
        // other children.
        NameLabel.transform.parent.gameObject.SetActive(true);
        DateTimeLabel.gameObject.SetActive(true);
        ClanTag.gameObject.SetActive(true);
        Participants.gameObject.SetActive(true);
        BlueArrow.gameObject.SetActive(true);
        _namePanel.SetActive(true);
        // A clan without its own capacity falls back to the global maximum. For example, 7 members
        // and no Capacity with a maximum of 50 show "7/50".
        var incapacity = InviteRequest.ClanTarget.Capacity == null
                ? ClanController.ClanSettings.MaxClanParticipantsCount
                : InviteRequest.ClanTarget.Capacity;
        Participants.text = $"{InviteRequest.ClanTarget.ParticipantsCount}/{incapacity}";
        NameLabel.text = InviteRequest.ClanTarget.Name;
        ClanTag.text = $"[{InviteRequest.ClanTarget.Abbreviation}]";
        _clanId.text = InviteRequest.ClanTarget.Id.ToString();
        // The request's creation date is formatted with the "g" format string through
        // DateTimeConverter.CulturalStyle.
        DateTimeLabel.text = DateTimeConverter.CulturalStyle(InviteRequest.CreatedDate, "g");
    }
}
