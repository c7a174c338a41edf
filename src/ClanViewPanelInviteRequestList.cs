/*
 * Lists clan invites and join requests, taken from the player's clan when they are a member and
 * from the player's own invites and requests otherwise, with a title row before each group. In the
 * Empty state, DoRefresh fills from the clan controller's current data and then sends a refresh
 * request. The reply sets FoundInvites or ErrorInvitesLoad and calls DoRefresh again, which
 * refills the list or shows the error panel without another request. Every DoRefresh ends in
 * Empty. Both subscribed mail types are filtered by notification type, and only sent or declined
 * applications start a refresh.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;
using Game.Common;
using Game.Core;
using Game.Localization;
using GameUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Mail;

using Holder = Game.Core.Holder;

public class ClanViewPanelInviteRequestList : ClanViewPanelElementListBase, IDataProvider, IMailSubscriber<ClanNotificationReceived>, IMailSubscriber<LocalClanMailMessage>
{
    private enum ClanViewPanelInviteRequestListState
    {
        Empty,
        FoundInvites,
        ErrorInvitesLoad
    }

    [SerializeField] private BaseListElement ClanInviteRequestListElementPrefab;
    [SerializeField] private BaseListElement PlayerInviteRequestListElementPrefab;
    private System.Action _onDataUpdated;
    [SerializeField] protected GameObject _errorPanel;
    [SerializeField] protected GameObject _refreshPanel;
    private Holder _holder;
    private const string _invitesTag = "clan/invites_list_header";
    private const string _requestsTag = "clan/requests_list_header";
    private List<ClanListElementData> _clanData = new List<ClanListElementData>();
    private ClanViewPanelInviteRequestListState _state = ClanViewPanelInviteRequestListState.Empty;

    public void MailReceived(ClanNotificationReceived message)
    {
        OnClanNotificationReceived(message.NotificationType);
    }

    public void MailReceived(LocalClanMailMessage message)
    {
        OnClanNotificationReceived(message.NotificationType);
    }

    private void OnClanNotificationReceived(NotificationType type)
    {
        if (type == NotificationType.CLAN_APPLICATION_SENT || type == NotificationType.CLAN_APPLICATION_DECLINED)
        {
            RefreshRequestAndInvites();
        }
    }

    private void Start()
    {
        // Subscriptions made in Start are removed in OnDestroy, not OnDisable, so they stay in
        // place while the panel is disabled.
        MailMessenger.Subscribe<ClanNotificationReceived>(this);
        MailMessenger.Subscribe<LocalClanMailMessage>(this);
    }

    private void OnDisable()
    {
        Holder.SafeRelease(ref _holder);
    }

    private void OnDestroy()
    {
        MailMessenger.Unsubscribe<ClanNotificationReceived>(this);
        MailMessenger.Unsubscribe<LocalClanMailMessage>(this);
    }

    public override void DoRefresh()
    {
        // Marked as viewed on every refresh, including those triggered by replies.
        MenuContext.ClanController.MarkAsViewed();
        _refreshPanel.SetActive(false);
        _errorPanel.SetActive(false);
        // The prefab is picked per refresh from current membership, matching the click handler
        // chosen in AddRowToList.
        _clanList.ElementPrefab = InviteRequestListElementPrefab;

        _clanData.Clear();
        _clanList.Clear(true);
        _clanList.AttachDataProvider(this);

        switch (_state)
        {
            case ClanViewPanelInviteRequestListState.Empty:
                // Current data shows at once and the request then updates it; its reply re-enters
                // DoRefresh in FoundInvites to refill.
                FillDataFromClanController();
                RefreshRequestAndInvites();
                break;
            case ClanViewPanelInviteRequestListState.FoundInvites:
                FillDataFromClanController();
                break;
            case ClanViewPanelInviteRequestListState.ErrorInvitesLoad:
                // On error no rows are filled, since _clanData was just cleared.
                _errorPanel.SetActive(true);
                break;
        }
        // Reset on every pass, so a later refresh again sends a request.
        _state = ClanViewPanelInviteRequestListState.Empty;
    }

    public void RefreshRequestAndInvites()
    {
        // Returns early when Holder.SafeCheck is true for the stored holder, so a second call then
        // does not replace _holder.
        if (Holder.SafeCheck(_holder)) return;

        if (MenuContext.ClanController.IsClanMember)
        {
            // Both error callbacks share OnRequestError, which sets ErrorInvitesLoad and
            // refreshes.
            _holder = MenuContext.ClanController.MyClanInstance.UpdateClanInvitesAndRequestsUnified(OnSuccessRefreshRequestAndInvites, OnRequestError, OnRequestError);
        }
        else
        {
            _holder = MenuContext.ClanController.UpdateMyInvitesAndRequestsUnified(OnSuccessRefreshRequestAndInvites, OnRequestError, OnRequestError);
        }
    }

    private void OnSuccessRefreshRequestAndInvites()
    {
        _state = ClanViewPanelInviteRequestListState.FoundInvites;
        DoRefresh();
    }

    private void OnRequestError(int status, ResponseError code, ErrorMessage message)
    {
        _state = ClanViewPanelInviteRequestListState.ErrorInvitesLoad;
        DoRefresh();
    }

    private void FillDataFromClanController()
    {
        int currentAmount = 0;
        List<ClanInviteRequestUnified> AllInvites;
        List<ClanInviteRequestUnified> AllRequests;
        if (MenuContext.ClanController.IsClanMember)
        {
            AllInvites = MenuContext.ClanController.MyClanInstance.RequestsAndInvites.list.FindAll(x => x.Type == InviteRequestType.Invite);
            // For members, requests scoring below the clan's CandidateMinimalRating are left out:
            // with a minimum of 1000, a score of 999 is hidden and 1000 is shown.
            AllRequests = MenuContext.ClanController.MyClanInstance.RequestsAndInvites.list.FindAll(x => x.Type == InviteRequestType.Request
                && !(x.PlayerTarget.League.Scores < MenuContext.ClanController.MyClanInstance.CandidateMinimalRating));
        }
        else
        {
            AllInvites = MenuContext.ClanController.RequestsAndInvites.list.FindAll(x => x.Type == InviteRequestType.Invite);
            AllRequests = MenuContext.ClanController.RequestsAndInvites.list.FindAll(x => x.Type == InviteRequestType.Request);
        }

        // Indexes run across both groups: with 2 invites and 1 request, the invites title is 0 and
        // the invites are 1 and 2; the extra increment then makes the requests title 3 and the
        // request 4.
        if (AllInvites.Count > 0)
        {
            AddRowToList(_invitesTag.Localize(), currentAmount);
            for (int i = 0; i < AllInvites.Count; i++)
            {
                AddRowToList(AllInvites[i], ++currentAmount);
            }
            currentAmount++;
        }
        if (AllRequests.Count > 0)
        {
            AddRowToList(_requestsTag.Localize(), currentAmount);
            for (int i = 0; i < AllRequests.Count; i++)
            {
                AddRowToList(AllRequests[i], ++currentAmount);
            }
        }
        // With no rows at all the list is not notified, and the refresh panel is shown instead.
        if (currentAmount > 0)
        {
            _onDataUpdated();
        }
        else
        {
            _refreshPanel.SetActive(currentAmount == 0);
        }
    }

    private void AddRowToList(string titleText, int index)
    {
        _clanData.Add(new ClanListElementData()
        {
            Title = titleText,
            ElementType = ClanListElementType.Title,
            OnRowClick = null,
            index = index
        });
    }

    private void AddRowToList(ClanInviteRequestUnified inviteRequest, int index)
    {
        var type = (inviteRequest.Type == InviteRequestType.Invite ? ClanListElementType.Invite : ClanListElementType.Request);
        // Members get OnClanMemberClick, which opens player popups; others get OnClanClick, which
        // opens clan popups.
        var onRowClickMethod = MenuContext.ClanController.IsClanMember ? (Action<ClanListElementBase>)OnClanMemberClick : OnClanClick;
        
        // Without a list assigned, no row is added, so that invite gets no entry.
        if (_clanList == null)
        {
            return;
        }

        _clanData.Add(new ClanListElementData()
        {
            InviteRequest = inviteRequest,
            ElementType = type,
            OnRowClick = onRowClickMethod,
            Source = "ClanInviteRequestList",
            index = index
        });
    }

    private BaseListElement InviteRequestListElementPrefab
    {
        get
        {
            return MenuContext.ClanController.IsClanMember ? ClanInviteRequestListElementPrefab : PlayerInviteRequestListElementPrefab;
        }
    }

    public void RegisterDataUpdatedCallback(System.Action onDataUpdated)
    {
        _onDataUpdated = onDataUpdated;
    }

    public BaseListElementData GetData(int index)
    {
        if (index < _clanData.Count && index >= 0)
        {
            return _clanData[index];
        }
        return null;
    }

    public bool IsDataPresent(int index)
    {
        if (index >= _clanData.Count || index < 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Always false: all rows come from the clan controller's data.
    /// </summary>
    public bool TryToLoadMoreData(int sign, int start, System.Action finished)
    {
        return false;
    }
}
