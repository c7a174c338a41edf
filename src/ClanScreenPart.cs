/*
 * Drives the clan screen. A single state value picks which prefab set the shared view panel is
 * rebuilt from, and which of two tab bars is visible: one for players without a clan, one for clan
 * members. On show, the state resets to Null, the screen hooks the controller's membership-update
 * event and both tab bars' click events, requests fresh clan details and listens for
 * lost-connection mail; hide undoes all of this. A failed load or a lost connection moves to
 * ClanInfoLoadingError and shows the refresh panel. A later successful load or membership update
 * leaves that state and redraws. Tab indices are cast straight to ClanScreenState, so tab
 * positions must match the enum values.
 */
using System;
using Game.Core;
using Game.Localization;
using Game.Mail;
using BattleMechs.Client.Message;
using UnityEngine;

public class ClanScreenPart : GameUI.BaseUIScreenPart, IMailSubscriber<HangarClientConnectionLost>
{
    /// <summary>
    /// Values double as tab indices, because onTabClick casts the clicked index and SetFirstTab
    /// passes the values to SelectTab. OnMyClanUpdated also compares them with &lt; and &gt;,
    /// treating 0–1 as the no-clan tabs and MyClan (2) upward as member tabs, so reordering them
    /// changes both behaviours. Null and ClanInfoLoadingError are not selected as tabs by this
    /// code.
    /// </summary>
    public enum ClanScreenState
    {
        NoClanClanList = 0, 
        NoClanClanRequests = 1, 
        MyClan = 2, 
        ClanRating = 3, 
        InvitesAndRequests = 4, 
        FindPlayer = 5, 
        Null = 6,
        ClanInfoLoadingError = 7,
    }

    /// <summary>
    /// Null means nothing has been drawn yet; OnMyClanUpdated treats it as needing a full redraw.
    /// </summary>
    private ClanScreenState _currentClanScreenState = ClanScreenState.Null;

    [SerializeField]
    private GameUI.BaseTabController _noClanTabController;
    [SerializeField]
    private StickerNotifier _stickerNoClan;
    [SerializeField]
    private StickerNotifier _stickerClanMember;
    [SerializeField]
    private GameUI.BaseTabController _clanMemberTabController;
    [SerializeField]
    private ClanViewPanel _clanViewPanel;
    [SerializeField]
    private GameObject _refreshPanel;
    
    //Prefab descriptions
    [SerializeField]
    private string[] _noClan_ClanListPrefabs;
    [SerializeField]
    private string[] _noClan_RequestsPrefabs;
    [SerializeField]
    private string[] _myClanPrefabs;
    [SerializeField]
    private string[] _clanRatingPrefabs;
    [SerializeField]
    private string[] _clanInvitationsPrefabs;
    [SerializeField]
    private string[] _searchPlayersPrefabs;

    /// <summary>
    /// Non-null while an UpdateMyClanDetails request is pending. RefreshClanDetails uses it to
    /// avoid starting a second request, and both result callbacks set it back to null.
    /// </summary>
    private Holder _updateClanDetailsHolder;

    private const string CreateTag = "clan/button_create";
    private const string MenuClanTag = "clan/settings";

    #region UI_Functions
    
    public void OnBackButtonClicked()
    {
        MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen();
    }

    #endregion
    #region UI_Actions
    protected override void OnShowActions()
    {
        // Resetting to Null makes the first OnMyClanUpdated draw the whole screen, whatever was
        // shown last time.
        _currentClanScreenState = ClanScreenState.Null;
        subscribeToComponets();
        RefreshClanDetails();

        // Both tab bars stay hidden until OnMyClanUpdated or a recovery from the error state picks
        // the right one.
        _clanMemberTabController.gameObject.SetActive(false);
        _noClanTabController.gameObject.SetActive(false);
        
        MailMessenger.Subscribe<HangarClientConnectionLost>(this);
        
        base.OnShowActions();
    }
    
    public void RefreshClanDetails()
    {
        // While a request is pending, repeated calls, such as clicking the MyClan tab again, do
        // nothing.
        if (_updateClanDetailsHolder != null)
            return;

        _updateClanDetailsHolder = MenuContext.ClanController.UpdateMyClanDetails(OnSuccessLoadingClanDetails, OnErrorLoadingClanDetails);
    }

    protected override void OnHideActions()
    {
        unsubscribeFromComponets();
        Holder.SafeRelease(ref _updateClanDetailsHolder);
        MailMessenger.Unsubscribe<HangarClientConnectionLost>(this);
        base.OnHideActions();
    }

    /// <summary>
    /// Only acts when recovering from the error state; otherwise the content is left to
    /// OnMyClanUpdated. It clears the error panel and forces a full redraw (redraw true) with the
    /// controller's current membership.
    /// </summary>
    private void OnSuccessLoadingClanDetails()
    {
        _updateClanDetailsHolder = null;
        if (_currentClanScreenState == ClanScreenState.ClanInfoLoadingError)
        {
            _currentClanScreenState = ClanScreenState.Null;
            _refreshPanel.SetActive(false);
            OnMyClanUpdated(MenuContext.ClanController.IsClanMember, true);
        }
    }

    /// <summary>
    /// The status, code and message are ignored; every failure leads to the same refresh panel.
    /// </summary>
    private void OnErrorLoadingClanDetails(int status, ResponseError code, ErrorMessage message)
    {
        _updateClanDetailsHolder = null;
        ShowConnectionDownPanel();
    }

    private void ShowConnectionDownPanel()
    {
        // Callbacks or mail that arrive while the component is inactive are ignored, so a hidden
        // screen is not switched into the error state.
        if (gameObject == null || isActiveAndEnabled == false)
        {
            return;
        }
        
        // Recording the error state is what lets OnSuccessLoadingClanDetails and OnMyClanUpdated
        // later clear the panel and redraw.
        _currentClanScreenState = ClanScreenState.ClanInfoLoadingError;
        _refreshPanel.SetActive(true);
        _noClanTabController.gameObject.SetActive(false);
        _clanMemberTabController.gameObject.SetActive(false);
        _clanViewPanel.HideAll();
    }

    #endregion
    #region MailReceivers
    
    /// <summary>
    /// Only switches to the refresh panel; no new details request is started here.
    /// </summary>
    public void MailReceived(HangarClientConnectionLost connectionLostMessage)
    {
        ShowConnectionDownPanel();
    }

    #endregion

    private void subscribeToComponets()
    {
        MenuContext.ClanController.OnMyClanUpdated += OnMyClanUpdated;

        _noClanTabController.onTabClicked += onTabClick;
        _clanMemberTabController.onTabClicked += onTabClick;
    }

    private void unsubscribeFromComponets()
    {
        // The controller is checked for null here but not when subscribing, so unsubscribing
        // tolerates a controller that is already gone.
        if (MenuContext.ClanController != null)
        {
            MenuContext.ClanController.OnMyClanUpdated -= OnMyClanUpdated;
        }

        _noClanTabController.onTabClicked -= onTabClick;
        _clanMemberTabController.onTabClicked -= onTabClick;
    }

    #region Switch_TABS

    private void onTabClick(int index)
    {
        // Example: a click on tab index 3 becomes ClanRating. A click on the tab that is already
        // current is ignored, so its content is not rebuilt.
        var screenState = (ClanScreenState)index;

        if (screenState == _currentClanScreenState)
            return;

        SwitchScreenState(screenState);

        // Entering MyClan also requests fresh details; the RefreshClanDetails guard prevents
        // overlapping requests.
        if (screenState == ClanScreenState.MyClan)
            RefreshClanDetails();
    }

    private void SetFirstTab(bool clanMember)
    {
        if (clanMember)
        {
            // SelectTab updates the tab bar's highlight and SwitchScreenState rebuilds the
            // content; both are needed so the highlight and the content agree.
            _clanMemberTabController.SelectTab((int)ClanScreenState.MyClan);
            SwitchScreenState(ClanScreenState.MyClan);
            return;
        }

        _noClanTabController.SelectTab((int)ClanScreenState.NoClanClanList); //Default state
        SwitchScreenState(ClanScreenState.NoClanClanList);
    }

    /// <summary>
    /// Attached as the member-list panel's button callback in SwitchScreenState's MyClan case.
    /// </summary>
    private void SetFindPlayersTab()
    {
        _clanMemberTabController.SelectTab((int)ClanScreenState.FindPlayer);
        SwitchScreenState(ClanScreenState.FindPlayer);
    }

    /// <summary>
    /// Leaves the error state first, resetting to Null so the checks below force a full redraw. A
    /// member gets a full redraw when it is forced, when nothing is drawn, or when a no-clan tab (0
    /// or 1) is current. Otherwise only MyClan is redrawn and ClanRating's list refreshed; other
    /// member tabs are left alone. A non-member gets a full redraw when it is forced, when nothing
    /// is drawn, or when any state above NoClanClanRequests is current. For example, leaving a clan
    /// while on MyClan (2) switches to the no-clan tabs.
    /// </summary>
    private void OnMyClanUpdated(bool isClanMember, bool redraw)
    {
        if (_currentClanScreenState == ClanScreenState.ClanInfoLoadingError)
        {
            _currentClanScreenState = ClanScreenState.Null;
            _refreshPanel.SetActive(false);
        }

        if (isClanMember)
        {
            if (redraw || _currentClanScreenState == ClanScreenState.Null || _currentClanScreenState < ClanScreenState.MyClan)
            {
                _noClanTabController.gameObject.SetActive(false);
                _clanMemberTabController.gameObject.SetActive(true);

                // Any role ranked above Member counts as management.
                bool amIManagement = MenuContext.ClanController.MyClanInstance.MyRole > BattleMechs.Client.Api.V1.Clans.ClanRole.Member;
                if (amIManagement)
                {
                    MenuContext.ClanController.MyClanInstance.UpdateClanInvitesAndRequestsUnified();
                }
                // Because named buttons are optional, we should manually locate buttons of given functionality
                var regTab = _clanMemberTabController.GetTab(1);
                var manTab = _clanMemberTabController.GetTab(2);
                var findPlayersTab = _clanMemberTabController.GetTab(3);
                
                // Tabs 2 and 3 are shown only to management.
                manTab.gameObject.SetActive(amIManagement);
                findPlayersTab.gameObject.SetActive((amIManagement));
                
                // The members tab takes its sprites from tab 2 for management and from tab 3
                // otherwise. Its text's right offset is 0 for management and -36 otherwise.
                var modelTab = amIManagement ? manTab : findPlayersTab;
                regTab.tabText.rectTransform.offsetMax = new Vector2(amIManagement ? 0 : -36, regTab.tabText.rectTransform.offsetMax.y);
                //Update visuals for Clan members button due to removal of "invite" button if player is not clan leader
                //We can not use the state because tabs are reordered
                regTab.Button.spriteState = modelTab.Button.spriteState;
                regTab.unSelectedSprite = modelTab.unSelectedSprite;
                regTab.selectedSprite = modelTab.selectedSprite;
                
                SetFirstTab(true);
                
                if (amIManagement)
                {
                    MenuContext.FacebookService.AdditionalCheckLinking();
                }
            }
            else
            {
                if (_currentClanScreenState == ClanScreenState.MyClan)
                {
                    //Redraw screen
                    SwitchScreenState(_currentClanScreenState);
                }
                else if (_currentClanScreenState == ClanScreenState.ClanRating)
                {
                    //Update list
                    _clanViewPanel.LeftPanel.DoRefresh();
                }
            }
        }
        else
        {
            if (redraw || _currentClanScreenState == ClanScreenState.Null || _currentClanScreenState > ClanScreenState.NoClanClanRequests)
            {
                MenuContext.ClanController.UpdateMyInvitesAndRequestsUnified();
                _noClanTabController.gameObject.SetActive(true);
                _clanMemberTabController.gameObject.SetActive(false);
                SetFirstTab(false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the shared view panel from the prefab list for the state, configures the left
    /// panel's button where the state has one, refreshes the panels, then records the new state.
    /// ClanInfoLoadingError and Null rebuild nothing and are only recorded.
    /// </summary>
    private void SwitchScreenState(ClanScreenState screenState)
    {
        //Setup buttons and redraw active content
        switch (screenState)
        {
            case ClanScreenState.NoClanClanList:
                _clanViewPanel.RebuildScreen(_noClan_ClanListPrefabs);
                // The create button is interactable only once the player's level reaches the clan
                // settings' minimum.
                _clanViewPanel.LeftPanel.Button.button.interactable = Player.level >= ClanController.ClanSettings.CreateClanMinLevel;
                _clanViewPanel.LeftPanel.Button.Set(new GameUI.ButtonForPopupParameters()
                {
                    Text = Localization.GetText(CreateTag, true),
                    Price = new Price(0, (int)ClanController.ClanSettings.CreateClanPrice.Hard, 0, 0, null, null),
                    OnClick = OnCreateClanButtonClick
                });

                _clanViewPanel.LeftPanel.DoRefresh();
                _clanViewPanel.MiddlePanel.DoRefresh();
                break;

            case ClanScreenState.NoClanClanRequests:
                _clanViewPanel.RebuildScreen(_noClan_RequestsPrefabs);
                _clanViewPanel.MiddlePanel.DoRefresh();
                break;

            case ClanScreenState.MyClan:
                _clanViewPanel.RebuildScreen(_myClanPrefabs);
                _clanViewPanel.LeftPanel.Button.Set(new GameUI.ButtonForPopupParameters()
                {
                    Text = Localization.GetText(MenuClanTag, true),
                    OnClick = OnCallClanMenuClick
                });

                _clanViewPanel.LeftPanel.DoRefresh();
                _clanViewPanel.MiddlePanel.DoRefresh();

                // The handler is attached only when none is present, so returning to MyClan does
                // not stack subscriptions. The cast throws InvalidCastException if the MyClan
                // prefabs put a different panel type in the middle slot.
                if (((ClanViewPanelMemberList)_clanViewPanel.MiddlePanel).onButtonClick == null)
                    ((ClanViewPanelMemberList)_clanViewPanel.MiddlePanel).onButtonClick += SetFindPlayersTab;

                break;
            
            case ClanScreenState.ClanRating:
                _clanViewPanel.RebuildScreen(_clanRatingPrefabs);
                _clanViewPanel.LeftPanel.DoRefresh();
                _clanViewPanel.MiddlePanel.DoRefresh();
                break;

            case ClanScreenState.InvitesAndRequests:
                _clanViewPanel.RebuildScreen(_clanInvitationsPrefabs);
                _clanViewPanel.MiddlePanel.DoRefresh();
                break;

            case ClanScreenState.FindPlayer:
                _clanViewPanel.RebuildScreen(_searchPlayersPrefabs);
                _clanViewPanel.MiddlePanel.DoRefresh();
                break;
            case ClanScreenState.ClanInfoLoadingError:
                
                break;
        }

        _currentClanScreenState = screenState;
    }


    #endregion
    #region Buttons_events
    /// <summary>
    /// Builds a price from the soft and hard create costs. If the wallet can pay, the create popup
    /// opens; otherwise the bank screen is shown.
    /// </summary>
    private static void OnCreateClanButtonClick()
    {
        var price = new Price((int)ClanController.ClanSettings.CreateClanPrice.Soft,
            (int)ClanController.ClanSettings.CreateClanPrice.Hard, 0, 0, null, null);
        if (MenuContext.Wallet.HaveEnoughMoney(price)) // Check that player have enough money to create clan
        {
            GameUI.CreateClanPopup.Create();
        }
        else
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(GameUI.ScreensManager.Screens.Bank);
        }
    }

    private static void OnCallClanMenuClick()
    {
        GameUI.ClanSettingsPopup.Create();
    }

    #endregion
}
