/*
 * Base for clan list panels, holding the shared DynamicScrollableList and the row click handlers
 * that open clan and player popups. Subclasses override DoRefresh and pass OnClanClick or
 * OnClanMemberClick as row callbacks. _playerProfilerHolder tracks the profile request made on
 * clan clicks and is released on destroy.
 */
using BattleMechs.Client.Api.V1.Clans;
using Game.Common;
using Game.Core;
using GameUI;
using Scripts.Utils;
using UnityEngine;
using System.Collections;

using Holder = Game.Core.Holder;

public class ClanViewPanelElementListBase : BaseInfoPanelElement
{
    [SerializeField] protected DynamicScrollableList _clanList;
    [SerializeField] protected UnityEngine.UI.Scrollbar _scrollBar;

    protected IEnumerator _scrollToTopInstance = null;
    private Holder _playerProfilerHolder = new SimpleHolder();

    public virtual void DoRefresh()
    {
    }

    public virtual void ClearList()
    {
        _clanList.Clear(true);
    }

    protected virtual void OnClanClick(ClanListElementBase element)
    {
        // Rows that carry an invite or request open a popup for it; plain rows open the clan.
        if (element.InviteRequest == null)
        {
            // The player's own clan opens directly; any other clan needs the local player's
            // profile first, to build a ClanCandidateWrapper.
            if (MenuContext.ClanController.IsClanMember && MenuContext.ClanController.MyClanInstance.Id == element.ClanData.Id)
            {
                ClanBasePopup.Create(element.ClanData, element.ClanElementData.Source);
            }
            else
            {
                // The loading splash is hidden in both the success and the failure callback, and
                // each releases the holder it receives.
                MenuContext.CoreGameUI.ShowLoadingSplash(true);
                ApplicationContext.ProfileManager.GetPlayerProfile(Player.id,
                    (holder, profiles) =>
                    {
                        MenuContext.CoreGameUI.HideLoadingSplash();
                        holder.SafeRelease();
                        var candidate = new ClanCandidateWrapper((Clan)element.ClanData, profiles[Player.id].Player);
                        ClanBasePopup.Create(candidate, element.ClanElementData.Source);
                    },
                    (holder, reason) =>
                    {
                        MenuContext.CoreGameUI.HideLoadingSplash();
                        holder.SafeRelease();
                    },
                    ref _playerProfilerHolder);
            }
        }
        else
        {
            ClanBasePopup.Create(element.InviteRequest, element.ClanElementData.Source);
        }
    }

    protected virtual void OnClanMemberClick(ClanListElementBase element)
    {
        if (element.InviteRequest == null)
        {
            var playerId = element.ClanPlayerProfileWrapperData.Player.Id;
            var wrapper = element.ClanPlayerProfileWrapperData;
            // For a member of the player's own clan, the clan instance's member entry replaces the
            // row's wrapper in the popup.
            if (MenuContext.ClanController.IsClanMember && MenuContext.ClanController.MyClanInstance.IsPlayerClanMember(playerId))
            {
                wrapper = MenuContext.ClanController.MyClanInstance.GetClanMemberById(playerId);
            }
            ClanPlayerBasePopup.Create(wrapper, element.ClanElementData.Source);
        }
        else
        {
            ClanPlayerBasePopup.Create(element.InviteRequest, element.ClanElementData.Source);
        }
    }

    void OnDestroy()
    {
        _playerProfilerHolder.SafeRelease();
    }
}
