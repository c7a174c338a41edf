/*
 * Runs the matchmaking screen while a squad searches for a match. Start checks that a squad exists
 * and sets the timer's starting seconds from the server's elapsed matching time. It then draws one
 * row per member keyed by player id, shows the mode and estimated wait, and subscribes to squad
 * updates, kicks and squad-change mail. Updates redraw the rows and mode, and they cancel when the
 * squad is gone or the leader is left alone. Cancel, from the button or Escape, sends a leader
 * back to the squad screen through a leave-matchmaking request. Everyone else leaves the squad for
 * the garage.
 */
using System;
using GameUI;
using Game.Localization;
using UnityEngine;
using Game.Core;
using Game.Mail;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using Game.Actor;
using Scripts.Utils;

public class MatchmakingSquadUI : BaseMatchmakingUI, IMailSubscriber<SquadInstanceChangedMessage>
{
    #region Inspector Variables

    [SerializeField] private RectTransform _squadMembersPanel;
    [SerializeField] private GameObject _ffaTooltipPanel;

    #endregion

    #region Private Variables

    private int _currentHelp = 0;
    private int _maxCountHelp = 0;
    private Coroutine _tooltipRevolver = null;

    private Holder _refreshHolder;
    /// <summary>
    /// Non-null while a leave-matchmaking request is pending; both of its callbacks clear it.
    /// </summary>
    private Holder _cancelMatchHolder;

    private ConnectionLostResolver _connectionLostResolver;

    #region Constants

    protected const string FindPlayersTag = "MATCHMAKING";
    protected const string MainHelpTag = "MatchmakingHelp";
    protected const string HelpTag = "MatchmakingHelp{0}";
    protected const string CancelButtonSquadLeaderTag = "precombat/button_battlereject";
    protected const string CancelButtonSquadMemberTag = "precombat/button_squadleave";
    private const string YouWereKicked = "squad/dialogs_playerkicked";

    // prefab for squad members
    private const string SquadListElementPath = "UI/ListElements/PrecombatSquadListElement";

    // prefab for FFA
    private const string FFASquadElementPath = "UI/ListElements/FFAPrecombatSquadListElement";

    #endregion

    /// <summary>
    /// Rows keyed by player id; rows of players who leave stay and are marked as left.
    /// </summary>
    private readonly Dictionary<string, PrecombatSquadListElement> _squadMembers =
        new Dictionary<string, PrecombatSquadListElement>();

    #endregion

    public void MailReceived(SquadInstanceChangedMessage message)
    {
        if (PlayerContext.SquadManager == null)
            return;

        if (!SquadManager.HasActiveSquad)
        {
            // The squad is gone, so the kicked message is shown; OnClickCancel then finds no squad
            // and calls LeaveSquad.
            UniversalPopup.CreateSimple(Localization.GetText(YouWereKicked, false), null);
            OnClickCancel();
        }
    }

    #region Unity Awake, Start...

    protected override void Start()
    {
        // These early exits return before base.Start, the resolver and all subscriptions run.
        if (PlayerContext.SquadManager == null)
        {
            OnLeftSquad();
            return;
        }

        if (!SquadManager.HasActiveSquad)
        {
            OnLeftSquad();
            return;
        }
        
        _connectionLostResolver = new SquadConnectionLostResolver();
        _connectionLostResolver.Start();

        if (PlayerContext.SquadManager.Squad.Squad.MillisSinceMatchingStart.HasValue)
        {
            long seconds = PlayerContext.SquadManager.Squad.Squad.MillisSinceMatchingStart.Value / 1000;
            // Converts milliseconds to whole seconds with a floor of 1: 45300 ms gives 45, and 800
            // ms gives 0, which is raised to 1. The value is set before base.Start runs.
            _startMatchmakingTimerInitTime = Mathf.Clamp(seconds, 1, seconds);
        }
        else
        {
            // Matching has not started, so a member has nothing to wait for and cancels, which
            // leaves the squad.
            if (!PlayerContext.SquadManager.Squad.IsLeader(Player.id))
            {
                OnClickCancel();
                return;
            }

            _startMatchmakingTimerInitTime = 1;
        }

        base.Start();

        _cancelText.text = Localization.GetText(SquadManager.HasActiveSquad && PlayerContext.SquadManager.Squad.IsLeader(Player.id) ? CancelButtonSquadLeaderTag : CancelButtonSquadMemberTag);
        UpdateSquadPlayerViewList();

        if (PlayerContext.SquadManager.Squad.IsLeader(Player.id))
        {
            // A leader alone cannot match, so cancel is called and the subscriptions below are
            // skipped.
            if (PlayerContext.SquadManager.Squad.SquadCount < 2)
            {
                OnClickCancel();
                return;
            }
        }
        else
        {
            // Only members follow the leader ending matching, which takes them back to the squad
            // screen.
            PlayerContext.SquadManager.OnSquadLeaderEndMatching += OnMatchCancelled;
        }

        UpdateMode();
        UpdateWaitingTime();
        Subscribe();
    }

    protected override void OnDestroy()
    {
        if (_connectionLostResolver != null)
            _connectionLostResolver.Stop();
        Unsubscribe();
        base.OnDestroy();
    }

    protected override void OnDisconnected()
    {
        StopTooltipsRandomizer();
    }

    #endregion

    private void Subscribe()
    {
        PlayerContext.SquadManager.OnSquadUpdated += onSquadUpdated;

        PlayerContext.SquadManager.OnReceiveKick += ProcessKick;
        MailMessenger.Subscribe<SquadInstanceChangedMessage>(this);
    }

    private void Unsubscribe()
    {
        MailMessenger.Unsubscribe<SquadInstanceChangedMessage>(this);

        if (PlayerContext.SquadManager != null)
        {
            // Removing a handler that was never added, as for leaders with
            // OnSquadLeaderEndMatching, has no effect on a C# event.
            PlayerContext.SquadManager.OnReceiveKick -= ProcessKick;
            PlayerContext.SquadManager.OnSquadUpdated -= onSquadUpdated;
            PlayerContext.SquadManager.OnSquadLeaderEndMatching -= OnMatchCancelled;
        }

        // Releases any pending requests so their callbacks no longer reach this screen.
        Holder.SafeRelease(ref _refreshHolder);
        Holder.SafeRelease(ref _cancelMatchHolder);
    }

    private void ProcessKick()
    {
        // A kick here is reported as the account being used on another device; closing the popup
        // cancels.
        UniversalPopup.CreateSimple(Localization.GetText("Account is used on another device", false), OnClickCancel);
    }

    private void UpdateSquadPlayerViewList()
    {
        if (SquadManager.HasActiveSquad)
        {
            var squadSlots = PlayerContext.SquadManager.Squad.SquadSlots;
            if (squadSlots != null)
            {
                // The FFA row prefab is used when FFA is the only allowed mode.
                string squadElementPath = (IsFFAOnly) ? FFASquadElementPath : SquadListElementPath;
                for (int lSlotNum = 0; lSlotNum < PlayerContext.SquadManager.Squad.SquadCount; lSlotNum++)
                {
                    // The player id comes from the raw slot list and the view from SquadSlots at
                    // the same index, so both lists must share slot order.
                    string playerId = PlayerContext.SquadManager.Squad.Squad.Slots[lSlotNum].PlayerId;
                    SquadSlot lSquadPlayerView = squadSlots[lSlotNum];

                    // A new id gets a row only when its slot holds an online or offline member;
                    // empty slots make no row.
                    if (!_squadMembers.ContainsKey(playerId))
                    {
                        if (lSquadPlayerView.Type == SquadSlot.SlotType.OfflineMember ||
                            lSquadPlayerView.Type == SquadSlot.SlotType.OnlineMember)
                        {
                            var listElement =
                                UIUtils.InstantinateElement(squadElementPath)
                                    .GetComponent<PrecombatSquadListElement>();
                            listElement.transform.SetParent(_squadMembersPanel, false);
                            // Places the row at its slot's position, so rows keep squad order
                            // whatever order they are created in.
                            listElement.transform.SetSiblingIndex(lSlotNum);
                            listElement.Set(lSquadPlayerView);
                            _squadMembers.Add(playerId, listElement);
                        }
                    }
                    else // refresh existed player view
                    {
                        PrecombatSquadListElement listElement = _squadMembers[playerId];
                        // An existing offline member is only marked offline, so its row keeps the
                        // last data it was given.
                        if (lSquadPlayerView.Type == SquadSlot.SlotType.OfflineMember)
                            listElement.SetOfflineState();
                        else
                            listElement.Set(lSquadPlayerView);
                    }
                }

                _ffaTooltipPanel.SetActive(IsFFAOnly);
            }

            // set leaved state for all player who leaved squad during squad matching.
            new List<string>(_squadMembers.Keys).ForEach(playerId =>
            {
                if (!PlayerContext.SquadManager.Squad.InSquad(playerId))
                    _squadMembers[playerId].SetLeavedState();
            });
        }
    }

    private void onSquadUpdated()
    {
        if (!SquadManager.HasActiveSquad)
        {
            OnClickCancel();
            return;
        }

        if (PlayerContext.SquadManager.Squad.IsLeader(Player.id))
        {
            // Same rule as in Start: a leader left alone stops matchmaking.
            if (PlayerContext.SquadManager.Squad.SquadCount < 2)
            {
                OnClickCancel();
                return;
            }
        }

        UpdateMode();
        UpdateWaitingTime();
        UpdateSquadPlayerViewList();
    }

    #region Cancel button behaviour

    public override void OnClickCancel()
    {
        if (SquadManager.HasActiveSquad)
        {
            // Once the squad is in game, cancel is ignored.
            if(PlayerContext.SquadManager.Squad.Squad.InGame != null)
                return; // no reason to go back we in the game already
            
            if (PlayerContext.SquadManager.Squad.IsLeader(Player.id))
            {
                // Sends at most one leave request at a time; a leader never leaves the squad from
                // here.
                if (_cancelMatchHolder == null)
                    _cancelMatchHolder =
                        PlayerContext.SquadManager.Squad.LeaveMatchmaking(OnMatchCancelled, OnMatchCancellationFailed);

                return;
            }
        }

        // Reached by members, and by anyone when no squad is active.
        LeaveSquad();
    }

    private void LeaveSquad()
    {
        MailMessenger.Unsubscribe<SquadInstanceChangedMessage>(this);
        PlayerContext.SquadManager.Leave();
        MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Garage);
    }

    private void OnMatchCancelled()
    {
        // Clears the request marker, then returns to the squad screen; it is also the members'
        // handler for the leader ending matching.
        _cancelMatchHolder = null;
        MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Squad);
    }

    private void OnLeftSquad()
    {
        MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Garage);
    }

    private void OnMatchCancellationFailed(int code, ResponseError error, ErrorMessage message)
    {
        _cancelMatchHolder = null;

        // A failed cancel is handled like a lost connection, which stops the tooltip randomizer
        // and allows another try.
        OnDisconnected();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            OnClickCancel();
    }

    #endregion

    #region tooltips

    private void UpdateMode()
    {
        List<GameMode> gameModes = PlayerContext.SquadManager.Squad.Squad.MatchingAllowedGameModes;
        GameType gameType = GameType.Duel;
        string modeKey = ModeNamingUtils.GetModeLocalizationKey(gameType, gameModes);
        // An empty key leaves the previous mode text; tooltips refresh either way.
        if (!Extensions.IsNullOrEmpty(modeKey))
        {
            _gameModeText.text = Localization.GetText(modeKey);
        }

        _tooltipController.UpdateTooltips();
    }

    #endregion

    private void UpdateWaitingTime()
    {
        SetAvarageTimer(PlayerContext.SquadManager.Squad.Squad.MillisTillEstimatedMatchingFinish);
    }

    private bool IsFFAOnly
    {
        get
        {
            List<GameMode> allowedGameModes = PlayerContext.SquadManager.Squad.Squad.MatchingAllowedGameModes;
            // True only when exactly one mode is allowed and it is FFA; a null or longer list
            // gives false.
            if (allowedGameModes != null
                && allowedGameModes.Count == 1
                && allowedGameModes[0] == GameMode.FFA)
                return true;

            return false;
        }
    }
}
