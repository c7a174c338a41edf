/*
 * Runs the precombat screen for a duel. Start sends the player to the garage when there is no
 * valid duel. Otherwise it starts a connection-lost resolver, labels the cancel button by role,
 * draws both team panels and the game mode, then subscribes to duel mail. Mail redraws the screen
 * on duel changes, returns to the duel screen when the ready flag is cleared, and raises popups on
 * a kick or when the duel ends. On cancel, a team leader or non-participant asks the duel manager
 * to clear the ready flag and goes back to the duel screen when that succeeds. Other members leave
 * the duel and go to the garage.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using GameUI;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Mail.DuelMailMessages;
using UnityEngine;

public class MatchmakingDuelUI : BaseMatchmakingUI,
    IMailSubscriber<DuelChangedLocalMessage>,
    IMailSubscriber<DuelReadyFlagChangedMessage>,
    IMailSubscriber<DuelKickedMessage>
{
    #region Inspector Variables

    [SerializeField] private MatchmakingDuelTeam _firstTeam;
    [SerializeField] private MatchmakingDuelTeam _secondTeam;

    #endregion

    #region Private Variables

    /// <summary>
    /// Non-null while an unready request is pending; it blocks a second request and lets late
    /// callbacks be ignored.
    /// </summary>
    private Holder _resetReadyFlagHolder;
    private Holder _refreshDuelHolder;
    private ConnectionLostResolver _connectionLostResolver;

    private const string CancelButtonTeamLeaderTag = "duel/precombat_rejectbutton";
    private const string CancelButtonMemberTag = "duel/dialogwindow_leave_button";
    private const string RandomModeTag = "modes/random_mode";

    #endregion

    public void MailReceived(DuelChangedLocalMessage message)
    {
        // The duel is gone, so a popup appears whose close runs OnClickCancel, which with no valid
        // duel opens the garage.
        if (!DuelManager.HasValidDuel)
        {
            DuelErrorPopup.CreateDuelIsOver(OnClickCancel);
            return;
        }

        UpdateTeams();
        UpdateMode();
    }

    public void MailReceived(DuelKickedMessage message)
    {
        DuelErrorPopup.CreateKicked(message, OnClickCancel);
    }

    public void MailReceived(DuelReadyFlagChangedMessage message)
    {
        // Only a cleared flag matters: the screen goes back to the duel lobby, and a set flag is
        // ignored.
        if (message.NewReadyFlag == false)
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Duel);
    }

    #region Unity Awake, Start...

    protected override void Start()
    {
        base.Start();

        // This early exit also skips the resolver and all subscriptions, so no mail reaches this
        // screen.
        if (!DuelManager.HasValidDuel)
        {
            ShowGarage();
            return;
        }

        _connectionLostResolver = new DuelConnectionLostResolver();
        _connectionLostResolver.OnCancel += ShowGarage;
        _connectionLostResolver.Start();

        DuelInfo.Role role = PlayerContext.DuelManager.Duel.MyRole;
        // Leaders and non-participants only clear the ready flag on cancel, so they get the reject
        // label; members actually leave, so they get the leave label.
        _cancelText.text =
            Localization.GetText(
                role == DuelInfo.Role.NotParticipant || role == DuelInfo.Role.TeamLeader
                    ? CancelButtonTeamLeaderTag
                    : CancelButtonMemberTag);

        UpdateTeams();
        UpdateMode();
        // Subscribes last, so handlers run only after teams and mode have been drawn once.
        Subscribe();
    }

    protected override void OnDestroy()
    {
        Unsubscribe();
        Holder.SafeRelease(ref _refreshDuelHolder);
        // The resolver exists only if Start found a valid duel.
        if (_connectionLostResolver != null)
        {
            _connectionLostResolver.OnCancel -= ShowGarage;
            _connectionLostResolver.Stop();
        }

        base.OnDestroy();
    }

    protected override void OnDisconnected()
    {
        StopTooltipsRandomizer();
    }

    #endregion

    private void Subscribe()
    {
        MailMessenger.Subscribe<DuelChangedLocalMessage>(this);
        MailMessenger.Subscribe<DuelReadyFlagChangedMessage>(this);
        MailMessenger.Subscribe<DuelKickedMessage>(this);
    }

    private void Unsubscribe()
    {
        MailMessenger.Unsubscribe<DuelChangedLocalMessage>(this);
        MailMessenger.Unsubscribe<DuelReadyFlagChangedMessage>(this);
        MailMessenger.Unsubscribe<DuelKickedMessage>(this);
    }

    private void UpdateMode()
    {
        if (!DuelManager.HasValidDuel)
            return;

        GameMode? gameMode = PlayerContext.DuelManager.Duel.State.DuelPreferences.GameMode;
        _gameModeText.text = Localization.GetText(ModeNamingUtils.GetModeLocalizationKey(gameMode));
    }

    private void UpdateTeams()
    {
        if (!DuelManager.HasValidDuel)
            return;

        DuelTeam team1 = PlayerContext.DuelManager.Duel.Team1;
        DuelTeam team2 = PlayerContext.DuelManager.Duel.Team2;
        _firstTeam.RefreshTeam(team1);
        _secondTeam.RefreshTeam(team2);
    }

    #region Cancel button behaviour

    public override void OnClickCancel()
    {
        if (DuelManager.HasValidDuel)
        {
            // Once the duel is in game, cancel is ignored.
            if (PlayerContext.DuelManager.Duel.State.InGame != null)
                return; // No reason to go back, we are in the game already

            DuelInfo.Role role = PlayerContext.DuelManager.Duel.MyRole;
            if (role == DuelInfo.Role.NotParticipant || role == DuelInfo.Role.TeamLeader)
            {
                // SafeCheck is true while a request is still held, so repeated clicks send nothing
                // more.
                if (!Holder.SafeCheck(_resetReadyFlagHolder))
                {
                    // Stops duel-change mail before the request, so changes that arrive while it
                    // is pending neither redraw the teams nor raise the duel-is-over popup.
                    MailMessenger.Unsubscribe<DuelChangedLocalMessage>(this);
                    _resetReadyFlagHolder = PlayerContext.DuelManager.SetUnreadyFlag(OnSetUnreadyFlagSuccess,
                        OnSetUnreadyFlagFail);
                }
            }
            else
                LeaveDuel();
        }
        else
            ShowGarage();
    }

    private void LeaveDuel()
    {
        // As with the unready request, change mail is dropped before leaving, so the duel-is-over
        // popup does not appear on the way out.
        MailMessenger.Unsubscribe<DuelChangedLocalMessage>(this);
        PlayerContext.DuelManager.LeaveDuel();
        ShowGarage();
    }

    private void OnSetUnreadyFlagSuccess()
    {
        // Ignores the callback unless this request is still held.
        if (!Holder.SafeCheck(_resetReadyFlagHolder))
            return;

        Holder.SafeRelease(ref _resetReadyFlagHolder);
        MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Duel);
    }

    private void OnSetUnreadyFlagFail(int status, ResponseError code, ErrorMessage message)
    {
        if (!Holder.SafeCheck(_resetReadyFlagHolder))
            return;

        Holder.SafeRelease(ref _resetReadyFlagHolder);
        // A failed request is handled like a lost connection, which here only stops the tooltip
        // randomizer; the screen stays.
        OnDisconnected();
    }

    private void ShowGarage()
    {
        MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Garage);
    }

    #endregion
}
