/*
 * Drives the squad screen. On show it either fills the member slots and refreshes the squad, or,
 * with no active squad, goes to kick handling; if screens are mid-transition, that handling waits
 * until the squad screen is shown. Joining subscribes to squad-manager events and mail messages.
 * Deinit, run on hide and on destroy, releases every request holder and unsubscribes. Leader and
 * member states toggle the battle button, chat button and player-list accordion. Request failures
 * go through TryToHandleError, which passes LeaveSquad to the error popup for most codes, while a
 * lost connection opens a reconnect popup offering leave or refresh.
 */
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using MVCS.View.Buffs;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class SquadUI : BaseUIScreenPart, IMailSubscriber<SquadInstanceChangedMessage>, IMailSubscriber<HangarClientConnectionLost>
{
    /// <summary>
    /// One placeholder per displayable member; InstantiateTeamInfoPrefabs puts one SquadInfoElement
    /// under each, so this array's length caps how many members the screen shows.
    /// </summary>
    [SerializeField] private GameObject[] _emptyPlacesForTeamInfoElements;
    [SerializeField] private GameObject _teamInfoElementPrefab;

    [SerializeField] private StartBattleButton _gotoBattleButton;
    [SerializeField] private DynamicScrollableList _friendList;
    [SerializeField] private Text _emptyLabel;
    [SerializeField] private GameObject _retryPanel;
    [SerializeField] private RectTransform _historyListButton;
    [SerializeField] private Toggle _friendListButton;
    [SerializeField] private Accordion _accordeon;
    [SerializeField] private PrecombatChatButtonScreenPart _chatButton;
    [SerializeField] private GameObject _loadingState;
    [SerializeField] private Transform _buffsInfoContainer;

    private GameUI.PlayerList _playerList;
    /// <summary>
    /// Kept in the same order as the placeholders, so RefreshSlots can map element i to squad slot
    /// i.
    /// </summary>
    private readonly List<SquadInfoElement> _squadMembers = new List<SquadInfoElement>();

    private GameUI.UniversalPopup _kickPopup;
    private GameUI.UniversalPopup _youWereKickedPopup;
    /// <summary>
    /// Set when a kick or leave starts; MailReceived checks it so that a squad-change message
    /// arriving during the leave does not start the kick path a second time.
    /// </summary>
    private bool _isLeaving;

    /// <summary>
    /// Holders for pending squad requests, all released by Deinit through Holder.SafeRelease.
    /// _startMatching also acts as a guard, since non-null means a matching request is still
    /// pending.
    /// </summary>
    private Holder _joinSquad;
    private Holder _startMatching;
    private Holder _kick;
    private Holder _refreshSquad;
    private Holder _cancelInvite;
    private Holder _invite;

    private GameUI.UniversalPopup _reconnectPopup;

    /// <summary>
    /// Localization keys, resolved through Localization.GetText when the popups are built.
    /// </summary>
    private const string KickDialogueTitle = "squad/dialogs_playerkick_title";
    private const string KickDialogueBody = "squad/dialogs_playerkick_text";
    private const string KickDialogueConfirmation = "squad/dialogs_playerkick_button2";
    private const string TryToReconnect = "squad/rejoin_after_disconnect";
    private const string TryToReconnectButton = "squad/rejoin_after_disconnect_button";
    private const string NotEverybodyIsReadyTitle = "squad/dialogs_squadnotready_title";
    private const string NotEverybodyIsReady = "squad/dialogs_squadnotready_text";
    private const string ToBattleAnyways = "squad/dialogs_squadnotready_button2";

    private bool IsSquadLeader
    {
        // The HasActiveSquad check comes first, so Squad is only dereferenced when a squad exists.
        get { return SquadManager.HasActiveSquad && PlayerContext.SquadManager.Squad.IsLeader(Player.id); }
    }

    protected override void OnShowActions()
    {
        base.OnShowActions();
        if (SquadManager.HasActiveSquad)
        {
            InstantiateTeamInfoPrefabs();
            Init();
        }
        else
        {
            // Navigation is deferred while a transition runs: LeaveOnScreenChanged waits until the
            // squad screen has been shown before it handles the kick.
            if (MenuContext.CoreGameUI.UIRoot.ScreensManager.InTransition)
            {
                MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown += LeaveOnScreenChanged;
            }
            else
            {
                HandleKick();
            }
        }
    }

    protected override void OnDestroy()
    {
        // Hide and destroy both run Deinit, so it can run twice; removing C# event handlers that
        // are no longer attached does nothing.
        Deinit();
        base.OnDestroy();
    }

    protected override void OnHideActions()
    {
        Deinit();
        base.OnHideActions();
    }

    public void OnLeaveSquadButtonClick()
    {
        // A leader with more than one active player first hands over leadership; that popup is
        // given LeaveSquad as its callback, so the leave comes afterwards.
        if (IsSquadLeader && PlayerContext.SquadManager.Squad.SquadActivePlayersCount > 1)
        {
            ShowChangeLeadershipDialog(true);
        }
        else
        {
            LeaveSquad();
        }
    }

    public void OnChangeLeadershipButtonClick()
    {
        ShowChangeLeadershipDialog();
    }

    public void StartMatchmaking()
    {
        // Repeated clicks are ignored until GotoMatchmakingScreen or the error callback clears the
        // holder.
        if (_startMatching != null)
        {
            return;
        }

        // Shared by the mode-picker popup and the direct path; it starts matching with the modes
        // it receives.
        System.Action<GameType, List<GameMode>> tryStartMatching = (type, modes) =>
        {
            _startMatching = PlayerContext.SquadManager.Squad.StartMatching(modes, GotoMatchmakingScreen,
                (status, code, message) =>
                {
                    // Cleared before error handling so matchmaking can be retried after the
                    // failure.
                    _startMatching = null;
                    TryToHandleError(status, code, message);
                });
        };

        System.Action startMatching;
        if (MenuContext.AvailableModesService.NeedChooseGameMode)
        {
            startMatching = () => ChooseGameModePopup.Create(tryStartMatching, true);
        }
        else
        {
            startMatching = () => tryStartMatching(GameType.Squad, MenuContext.AvailableModesService.AvailableGameModes);
        }

        // If any member is still in a battle, matching only starts after the player confirms;
        // Cancel passes null, so nothing happens.
        if (PlayerContext.SquadManager.Squad.IsSomebodyInBattle)
        {
            UniversalPopup.CreateConfirmation(
                Localization.GetText(NotEverybodyIsReadyTitle, false),
                Localization.GetText(NotEverybodyIsReady, false),
                startMatching,
                null,
                Localization.GetText(ToBattleAnyways, true),
                Localization.GetText("Cancel", true),
                ButtonDecisionColor.Neutral);
        }
        else
        {
            startMatching();
        }
    }

    public void OnRefreshButtonClick()
    {
        _playerList.Refresh();
    }

    private void Init()
    {
        // Init is only reached from OnShowActions after HasActiveSquad was true, so in practice
        // the else branch runs.
        if (!SquadManager.HasActiveSquad)
        {
            _joinSquad = PlayerContext.SquadManager.Create(OnJoinedSquad, OnFailedJoinSquad);
        }
        else
        {
            // Sets up the UI from the squad already held, then asks for fresh state; a failed
            // refresh is handled like a failed join.
            OnJoinedSquad();
            _refreshSquad = PlayerContext.SquadManager.Squad.Refresh(null, OnFailedJoinSquad);
        }

        AddBuffs();
    }

    private void AddBuffs()
    {
        // The buff panel is only activated and filled when the buff shop service reports it is
        // available.
        if (!MenuContext.BuffShopService.IsAvailable)
            return;
        _buffsInfoContainer.TrySetActive(true);
        BattleBuffsView.Create(_buffsInfoContainer.transform, true);
    }

    private void OnJoinedSquad()
    {
        MenuContext.CoreGameUI.HideLoadingSplash();
        // Subscribe runs on every join; Deinit on hide removes the same handlers, keeping one
        // subscription per shown period.
        Subscribe();
        if (SquadManager.HasActiveSquad && PlayerContext.SquadManager.Squad.IsLeader(Player.id))
        {
            // noPopup is true here so the first setup shows no "you are leader" notification; only
            // a later status change shows one.
            OnBecomeLeader(true);
        }
        else
        {
            OnBecomeMember();
        }
    }

    private void Subscribe()
    {
        PlayerContext.SquadManager.OnSquadUpdated += onSquadUpdated;
        PlayerContext.SquadManager.OnReceiveKick += OnReceiveKick;
        PlayerContext.SquadManager.OnPlayerLeadershipStatusChanged += OnPlayerLeadershipStatusChanged;
        PlayerContext.SquadManager.OnSquadIdChanged += OnSquadIdChanged;

        _accordeon.OnButtonToggled += OnAccordeonButtonToggled;
        MailMessenger.Subscribe<SquadInstanceChangedMessage>(this);
        MailMessenger.Subscribe<HangarClientConnectionLost>(this);
    }

    private void Deinit()
    {
        Holder.SafeRelease(ref _joinSquad);
        Holder.SafeRelease(ref _kick);
        Holder.SafeRelease(ref _startMatching);
        Holder.SafeRelease(ref _refreshSquad);
        Holder.SafeRelease(ref _cancelInvite);
        Holder.SafeRelease(ref _invite);

        if (_playerList != null)
        {
            _playerList.ReleaseHolders();
        }
        Unsubscribe();
    }

    private void Unsubscribe()
    {
        _accordeon.OnButtonToggled -= OnAccordeonButtonToggled;

        if (PlayerContext.SquadManager != null)
        {
            PlayerContext.SquadManager.OnSquadUpdated -= onSquadUpdated;
            PlayerContext.SquadManager.OnReceiveKick -= OnReceiveKick;
            PlayerContext.SquadManager.OnPlayerLeadershipStatusChanged -= OnPlayerLeadershipStatusChanged;
            PlayerContext.SquadManager.OnSquadIdChanged -= OnSquadIdChanged;
        }
        MailMessenger.Unsubscribe<SquadInstanceChangedMessage>(this);
        MailMessenger.Unsubscribe<HangarClientConnectionLost>(this);
    }

    private void OnSquadIdChanged(bool leadershipChanged)
    {
        // A leadership-caused id change is handled by OnPlayerLeadershipStatusChanged; any other
        // change resets the UI to member state.
        if (leadershipChanged) return;
        OnBecomeMember();
    }

    private void InstantiateTeamInfoPrefabs()
    {
        // Elements persist across hide and show, so only the first show creates them.
        if (_squadMembers.Count > 0)
        {
            return;
        }
        for (var i = 0; i < _emptyPlacesForTeamInfoElements.Length; ++i)
        {
            var go = Instantiate(_teamInfoElementPrefab);
            // worldPositionStays is false so the prefab keeps its local layout inside the
            // placeholder.
            go.transform.SetParent(_emptyPlacesForTeamInfoElements[i].transform, false);
            var element = go.GetComponent<SquadInfoElement>();
            _squadMembers.Add(element);
            element.SetEmpty();
        }
    }

    public void KickPlayer(SquadSlot squadSlot)
    {
        // Members get a confirmation popup before the kick request is sent; any other slot type
        // has its invite cancelled at once, with no confirmation.
        if(squadSlot.Type == SquadSlot.SlotType.OfflineMember || squadSlot.Type == SquadSlot.SlotType.OnlineMember)
        {
            System.Action startKick = () =>
            {
                _kick = PlayerContext.SquadManager.Squad.Kick
                (squadSlot.PlayerProfile.Player.Id, OnKickSuccessful, TryToHandleError);
            };

            _kickPopup = ConfirmationPopupWithPlayerInfo.Create(
                Localization.GetText(KickDialogueBody, false), 
                Localization.GetText(KickDialogueTitle, false), 
                squadSlot.PlayerProfile, 
                startKick, 
                Localization.GetText(KickDialogueConfirmation, true),
                CloseKickPopup,
                Localization.GetText("Cancel", true),
                ButtonDecisionColor.Neutral,
                false,
                true,
                ConfirmationPopupWithPlayerInfo.PopupType.Squad
                );
        }
        else
        {
            _cancelInvite = PlayerContext.SquadManager.Squad.CancelInvite
            (squadSlot.PlayerProfile.Player.Id, SilentRefreshSquad, TryToHandleError);
        }
    }

    private void GotoMatchmakingScreen()
    {
        // Clearing the guard lets matchmaking be started again later.
        _startMatching = null;
        UIScreen.Show(ScreensManager.Screens.MatchmakingSquad, null);
    }

    private void OnKickSuccessful()
    {
        CloseKickPopup();
        SilentRefreshSquad();
    }

    private void CloseKickPopup()
    {
        if (_kickPopup != null)
        {
            _kickPopup.Close();
        }
    }

    private void onSquadUpdated()
    {
        MenuContext.CoreGameUI.HideLoadingSplash();
        // The squad has gone, so the screen returns to the garage instead of drawing slots.
        if (!SquadManager.HasActiveSquad)
        {
            GotoPrevScreen();
            return;
        }
        // Leadership is read before the slots are redrawn.
        var isLeader = IsSquadLeader;
        RefreshSlots();
        // Only a leader's list is refreshed, and only when a filling strategy has been chosen.
        if (isLeader && _playerList != null && _playerList.Strategy != GameUI.PlayerList.FillingStrategy.None)
        {
            _playerList.Refresh();
        }
    }
    
    /// <summary>
    /// Updates squad members who will appear on the screen
    /// </summary>
    private void RefreshSlots()
    {
        var members = PlayerContext.SquadManager.Squad.SquadSlots;
        for (var i = 0; i < _squadMembers.Count; i++)
        {
            var member = _squadMembers[i];
            // Example: with 4 elements and SquadCount 2, elements 0 and 1 show slots 0 and 1, and
            // elements 2 and 3 are emptied. KickPlayer is handed to each filled slot as its kick
            // action.
            if(PlayerContext.SquadManager.Squad.SquadCount > i)
            {
                member.Set(members[i], KickPlayer);
            }
            else
            {
                member.SetEmpty();
            }
        }
    }

    private void OnReceiveKick()
    {
        // Marked before HandleKick so that MailReceived ignores the squad-change message that
        // follows.
        _isLeaving = true;
        HandleKick();
    }

    private void OnPlayerLeadershipStatusChanged(bool status)
    {
        if (status)
        {
            OnBecomeLeader();
        }
        else
        {
            OnBecomeMember();
        }
    }

    private void OnBecomeLeader(bool noPopup = false)
    {
        _gotoBattleButton.OnSateChanged(true);
        _chatButton.gameObject.SetActive(true);
        _accordeon.gameObject.SetActive(true);

        // A list is built only when none exists or none has a strategy. Friends come first;
        // without friends, clan members other than the player are used if there are any, otherwise
        // history. The enum value is used as the accordion button index.
        if (_playerList == null || _playerList.Strategy == GameUI.PlayerList.FillingStrategy.None)
        {
            _playerList = new GameUI.PlayerList(_friendList, _emptyLabel, _retryPanel, _loadingState, GameUI.PlayerList.ListType.Squad);
            var strategy = GameUI.PlayerList.FillingStrategy.Friends;
            if (!MenuContext.FriendsManager.HasFriends())
            {
                if (MenuContext.ClanController.HasMembersExceptMe())
                {
                    strategy = GameUI.PlayerList.FillingStrategy.ClanMembers;
                }
                else
                {
                    strategy = GameUI.PlayerList.FillingStrategy.History;
                }
            }
            _accordeon.ForceToggleButton((int)strategy, true);
        }
        if (!noPopup)
        {
            SquadNotificationPopup.Create(SquadNotificationPopup.SquadStateEvent.YouAreLeader);
        }
    }

    private void OnBecomeMember()
    {
        _gotoBattleButton.OnSateChanged(false);
        _accordeon.gameObject.SetActive(false);
        // The chat is opened before its button is hidden, so a member sees the chat without the
        // button.
        _chatButton.OpenChat();
        _chatButton.gameObject.SetActive(false);
    }

    public void MailReceived(SquadInstanceChangedMessage message)
    {
        // The squad manager can be null at this point, and then there is nothing to check.
        if (PlayerContext.SquadManager == null)
        {
            return;
        }
        // The squad vanished while no local leave was in progress, so it is treated as a kick.
        if (!SquadManager.HasActiveSquad && !_isLeaving)
        {
            HandleKick();
        }
    }

    public void MailReceived(HangarClientConnectionLost message)
    {
        ShowConnectionLostPopup();
    }

    private void LeaveSquad()
    {
        // The flag is set and the reconnect popup closed before navigating. Leave is only sent
        // while a squad still exists, because callers such as RefreshSquadInCaseOfDisconnect reach
        // this point without one.
        _isLeaving = true;
        CloseReconnectionPopup();
        GotoPrevScreen();
        if (SquadManager.HasActiveSquad)
        {
            PlayerContext.SquadManager.Leave();
        }
    }

    private void GotoPrevScreen()
    {
        MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(GameUI.ScreensManager.Screens.Garage);
    }

    private void ShowChangeLeadershipDialog(bool leaveAfterChange = false)
    {
        // Leaving after the handover runs LeaveSquad; a plain handover only refreshes the squad to
        // show the new leader.
        ChangeSquadLeadershipPopup.Create(leaveAfterChange, leaveAfterChange ? new System.Action(LeaveSquad) : SilentRefreshSquad);
    }

    private void SilentRefreshSquad()
    {
        // The previous refresh is released first, so at most one refresh holder is kept.
        Holder.SafeRelease(ref _refreshSquad);
        _refreshSquad = PlayerContext.SquadManager.Squad.Refresh(null, TryToHandleError);
    }

    private void RefreshSquadInCaseOfDisconnect()
    {
        // Without a squad there is nothing to rejoin, so the player leaves and no refresh is
        // started.
        if (!SquadManager.HasActiveSquad)
        {
            CloseReconnectionPopup();
            LeaveSquad();
            return;
        }
        //Start loading
        ButtonForPopup button;
        // Index 1 is the reconnect button, following the order in ShowConnectionLostPopup (Cancel,
        // then reconnect). It shows loading until the refresh succeeds and CloseReconnectionPopup
        // runs.
        if (_reconnectPopup != null && _reconnectPopup.ButtonsContainer.TryGetButtonByIndex(1, out button))
        {
            button.ShowLoading();
        }

        Holder.SafeRelease(ref _refreshSquad);
        _refreshSquad = PlayerContext.SquadManager.Squad.Refresh(CloseReconnectionPopup, TryToHandleError);
    }

    private void OnAccordeonButtonToggled(GameUI.PlayerList.FillingStrategy fillingStrategy)
    {
        if (_playerList == null)
        {
            _playerList = new GameUI.PlayerList(_friendList, _emptyLabel, _retryPanel, _loadingState, GameUI.PlayerList.ListType.Squad);
        }

        // Choosing the tab that is already active reloads the list instead of switching it.
        if (_playerList.Strategy == fillingStrategy)
        {
            OnRefreshButtonClick();
        }
        else
        {
            _playerList.Strategy = fillingStrategy;
        }
    }

    private void OnFailedJoinSquad(int status, ResponseError code, ErrorMessage message)
    {
        MenuContext.CoreGameUI.HideLoadingSplash();
        TryToHandleError(status, code, message);
    }

    private void TryToHandleError(int status, ResponseError code, ErrorMessage message)
    {
        // The reconnect popup is closed first so _reconnectPopup is null, which lets the 408 path
        // below open a fresh one.
        CloseReconnectionPopup();
        // By default the error popup's action leaves the squad. SquadInsufficientPlayersLevel
        // keeps the player in the squad with no action. Unknown uses a generic error popup
        // instead, and status 408 (HTTP request timeout) reopens the reconnect popup rather than
        // leaving.
        System.Action localAction = LeaveSquad;
        switch (code)
        {
            case ResponseError.SquadInsufficientPlayersLevel:
                localAction = null;
                break;
            case ResponseError.Unknown:
                {
                    System.Action connectionOutAction = localAction;
                    if(status == 408)
                    {
                        connectionOutAction = ShowConnectionLostPopup;
                    }
                    ErrorPopup.Create(Localization.GetText("Loading error", false), connectionOutAction,
                        string.Empty);
                    return;
                }
        }
        SquadNotificationPopup.CreateSquadError(status, code, message, localAction);
    }

    private void ShowConnectionLostPopup()
    {
        // Only one reconnect popup is kept. It stays open after clicks so the retry can show
        // loading, and its background cannot be clicked, so the player must choose leave or
        // reconnect.
        if(_reconnectPopup != null)
        {
            return;
        }
        var parameters = new UniversalPopupParameters()
        {
            CaptionText = string.Empty,
            MainText = Localization.GetText(TryToReconnect, false),
            HideButton = false,
            HideAfterAnyButtonClick = false,

            DialogType = UniversalPopupParameters.PopupType.DialogWithUnclickableBg,
            Buttons = new ButtonForPopupParameters[]
            {
                new ButtonForPopupParameters()
                {
                    Text = Localization.GetText("Cancel", true),
                    PropagateBehaviorOnHideClick = true,
                    OnClick = LeaveSquad,
                    Sound = UISounds.Cancel,
                },
                new ButtonForPopupParameters()
                {
                    Text = Localization.GetText(TryToReconnectButton, true),
                    Decision = ButtonDecisionColor.Good,
                    OnClick = RefreshSquadInCaseOfDisconnect,
                    Sound = UISounds.Click,
                },
            }
        };
        _reconnectPopup = UniversalPopup.Create(parameters);
    }

    private void CloseReconnectionPopup()
    {
        if (_reconnectPopup != null)
        {
            _reconnectPopup.Close();
            // Reset so a later connection loss can show the popup again.
            _reconnectPopup = null;
        }
    }

    private void HandleKick()
    {
        // While a kicked popup is referenced, further kick signals do nothing, so the popup and
        // LeaveSquad run once.
        if (_youWereKickedPopup == null)
        {
            _youWereKickedPopup = SquadNotificationPopup.Create(SquadNotificationPopup.SquadStateEvent.YouWereKicked);
            LeaveSquad();
        }
    }

    private void LeaveOnScreenChanged(UIScreen screen)
    {
        // Other screens are ignored; the handler removes itself before acting, so the deferred
        // kick is handled once.
        if (screen.ScreenType == GameUI.ScreensManager.Screens.Squad)
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown -= LeaveOnScreenChanged;
            HandleKick();
        }
    }
}
