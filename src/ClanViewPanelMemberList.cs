/*
 * Builds the rows for a scrolling list of the player's own clan members and serves them to that
 * list through the IDataProvider methods. DoRefresh rebuilds _clanData from
 * MenuContext.ClanController.MyClanInstance.Participants and fires the callback the list
 * registered through RegisterDataUpdatedCallback. It then scrolls to the top and writes the
 * online/total count. It also updates the search shortcut, capacity panel, country flag and event
 * panel. _onDataUpdated is called without a null check, so a callback must be registered before
 * DoRefresh runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using Game.Core;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class ClanViewPanelMemberList : ClanViewPanelElementListBase, IDataProvider
{
    /// <summary>
    /// Invoked by OnFindPlayerButtonClick only when something has been assigned.
    /// </summary>
    public Action onButtonClick;
    [SerializeField] private GameObject _searchPlayersShortcut;
    [SerializeField] private ClanMemberCapacityIncreasePanel _capacityPanel;
    [SerializeField] private ClanUtils.SelectCountryWidget _clanCountry;
    [SerializeField] private ClanEventPanel _eventPanel;

    private List<ClanListElementData> _clanData = new List<ClanListElementData>();
    private Action _onDataUpdated;
    /// <summary>
    /// Row count at or below which the search-players shortcut may be shown.
    /// </summary>
    private const int MaxMemberCountForHint = 3;

    protected virtual void Awake()
    {
        _clanList.AttachDataProvider(this);
    }

    public override void DoRefresh()
    {
        _clanData.Clear();
        _clanList.Clear();

        _clanList.AttachDataProvider(this);
        var onlinePlayers = Game.Core.MenuContext.ClanController.MyClanInstance.Participants.
                    FindAll(x => x.Player.PlayerOnlineState != PlayerOnlineState.Offline);

        // Сначала добавляем онлайновых участников
        onlinePlayers.ForEach(AddRowToList);

        // Затем добавляем оффлайновых участников
        Game.Core.MenuContext.ClanController.MyClanInstance.Participants.
           FindAll(x => x.Player.PlayerOnlineState == PlayerOnlineState.Offline).ForEach(AddRowToList);

        // By this point rows hold online members first, then offline members, with index values
        // running 0, 1, 2 in that order.
        _onDataUpdated();
        _clanList.ScrollElements(0);

        // Online means any state other than Offline; e.g. 3 online of 10 participants shows
        // "3/10".
        infoText.text = string.Format("{0}/{1}", GetOnlineClanMembersCount(), Game.Core.MenuContext.ClanController.MyClanInstance.Participants.Count);

        // Shown only for a small clan and a known role, e.g. 3 rows and a role above Unknown shows
        // it, while 4 rows hides it.
        _searchPlayersShortcut.SetActive(_clanData.Count <= MaxMemberCountForHint && Game.Core.MenuContext.ClanController.MyClanInstance.MyRole > ClanRole.Unknown);
        _capacityPanel.TryShowClanExpansion();
        _clanCountry.SetCountry(Game.Core.MenuContext.ClanController.MyClanInstance.CountryFlag);
        _eventPanel.TryShowClanExpansion();
    }

    public void RegisterDataUpdatedCallback(Action onDataUpdated)
    {
        _onDataUpdated = onDataUpdated;
    }

    public BaseListElementData GetData(int index)
    {
        // An out-of-range index returns null instead of throwing.
        return IsDataPresent(index) ? _clanData[index] : null;
    }

    public bool IsDataPresent(int index)
    {
        return index >= 0 && index < _clanData.Count;
    }

    /// <summary>
    /// All members are already held locally, so there is never more to page in.
    /// </summary>
    public bool TryToLoadMoreData(int sign, int start, Action finished)
    {
        return false;
    }

    private void AddRowToList(ClanParticipant playerData)
    {
        var clanWrapper = new ClanProfileWrapper(Game.Core.MenuContext.ClanController.MyClanInstance);
        var wrapper = new ClanPlayerProfileWrapper(clanWrapper, playerData);
        // index takes the count before the add, so each row's index equals its position in
        // _clanData.
        _clanData.Add(
            new ClanListElementData()
            {
                ClanPlayerProfileWrapperData = wrapper,
                ClanData = new ClanProfileWrapper(Game.Core.MenuContext.ClanController.MyClanInstance),
                ElementType = ClanListElementType.ClanMemberList,
                OnRowClick = OnClanMemberClick,
                index = _clanData.Count,
                Source = "ClanMembersList"
            });
    }

    public void OnFindPlayerButtonClick()
    {
        if (onButtonClick != null)
        {
            onButtonClick();
        }
    }

    public void OnAddClanMembersButtonClick()
    {
        // The screen is opened with a null argument dictionary.
        Dictionary<string, string> args = null;
        UIScreen.Show(ScreensManager.Screens.ClanExpansion, args);
    }

    /// <summary>
    /// Uses the same online rule as the ordering in DoRefresh, so the count matches the number of
    /// rows placed ahead of the offline ones.
    /// </summary>
    private int GetOnlineClanMembersCount()
    {
        var countOnlineMembers = 0;

        for (int i = 0; i < Game.Core.MenuContext.ClanController.MyClanInstance.Participants.Count; i++)
        {
            ClanParticipant playerData = Game.Core.MenuContext.ClanController.MyClanInstance.Participants[i];

            if (playerData.Player.PlayerOnlineState != PlayerOnlineState.Offline)
            {
                countOnlineMembers++;
            }
        }

        return countOnlineMembers;
    }
}
