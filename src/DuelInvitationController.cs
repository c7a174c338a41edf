/*
 * Turns duel invites and duel events from the mail system into confirmation popups, and carries
 * out the player's accept or reject. Server notifications come in through
 * MailReceived(DuelNotificationReceived). Mate and opponent invites are rebuilt as typed invite
 * mail, while duel changes and kicks are forwarded to the inbox. An invite passes a client version
 * check, then InviteCanBeShown, then an inviter lookup task, and then reaches ProccessInvitation,
 * which either defers it until a screen exists or makes it the current invitation. Accepting first
 * points the client at the invite's master server when needed, then sends the accept and opens the
 * duel screen on success. Begin must run before End, because End walks the request list that Begin
 * creates.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Duels;
using BattleMechs.Client.Api.V1.Notifications;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Mail.DuelMailMessages;
using Game.Network;
using Game.Requests;
using GameUI;
using Scripts.Utils;


public class DuelInvitationController : BaseInvitationController, IMailSubscriber<DuelNotificationReceived>, IMailSubscriber<DuelInviteMateMailMessage>, IMailSubscriber<DuelInviteOpponentMailMessage>
{
  private const string MateInviteDescriptionTag = "duel/dialogwindow_teaminvite_desc";
  private const string MateInviteTitleTag = "duel/dialogwindow_teaminvite_title";
  private const string MateInviteOkButtonTag = "duel/dialogwindow_duel_accept_button2";
  private const string OpponentInviteDescriptionTag = "duel/dialogwindow_duel_desc";
  private const string OpponentInviteTitleTag = "duel/dialogwindow_duel_title";
  private const string OpponenInviteOkButtonTag = "duel/dialogwindow_duel_accept_button";
  private const string AdminInviteDescriptionTag = "duel/dialogwindow_admininvite_desc";
  private const string AdminInviteTitleTag = "duel/dialogwindow_admininvite_title";
  private const string InviteCancelButtonTag = "squad/dialogs_squadinvte_button1";

  /// <summary>
  /// Reject requests still in flight for invites from incompatible clients. Each one removes itself
  /// when it succeeds, and End stops whatever is left. The list is created in Begin and set to null
  /// in End.
  /// </summary>
  private List<RejectDuelInviteRequest> _requests;

  /// <summary>
  /// Invitation that reached ProccessInvitation while no screen was present; it is replayed on the
  /// next ScreenChangedMessage. Only one is held, so a second deferred invitation replaces the
  /// first.
  /// </summary>
  private UnifiedInviteToDuel _pendingInvitation;

  /// <summary>
  /// Invitation whose popup is showing. ShowInvitation picks the popup variant from its runtime
  /// type, and the accept and reject handlers read its duel and team ids. The hide handlers set it
  /// back to null.
  /// </summary>
  private UnifiedInviteToDuel _currentInvitation;
  /// <summary>
  /// Handle of the accept call in progress. It is released on success, on failure and in End.
  /// </summary>
  private Holder _acceptHolder;

  public DuelInvitationController()
  {
  }

  public override void Begin()
  {
    base.Begin();
    _requests = new List<RejectDuelInviteRequest>();
  }

  public override void End()
  {
    for (var i = 0; i < _requests.Count; i++)
    {
      _requests[i].Stop();
    }
    _requests.Clear();
    _requests = null;
    Holder.SafeRelease(ref _acceptHolder);
    base.End();
  }

  protected override void SubscribeToEvents()
  {
    base.SubscribeToEvents();
    MailMessenger.Subscribe<DuelNotificationReceived>(this);
    MailMessenger.Subscribe<DuelInviteMateMailMessage>(this);
    MailMessenger.Subscribe<DuelInviteOpponentMailMessage>(this);
  }

  protected override void UnsibscribeFromEvents()
  {
    base.UnsibscribeFromEvents();
    MailMessenger.Unsubscribe<DuelNotificationReceived>(this);
    MailMessenger.Unsubscribe<DuelInviteMateMailMessage>(this);
    MailMessenger.Unsubscribe<DuelInviteOpponentMailMessage>(this);
  }

  #region Notifications

  /// <summary>
  /// Dispatches on the notification code. Invite codes go through the same handlers as locally
  /// posted invite mail, so both get the same compatibility and visibility checks. Duel change and
  /// kick codes are wrapped and put in the inbox for other subscribers, and any other code is
  /// ignored.
  /// </summary>
  public void MailReceived(DuelNotificationReceived message)
  {
    if (message.NotificationType == NotificationCode.DuelMateInviteRreceived)
    {
      var notification = message.GetNotification<DuelMateInviteReceived>();
      var mailMessage =
          new DuelInviteMateMailMessage(notification);
      MailReceived(mailMessage);
    }
    else if (message.NotificationType == NotificationCode.DuelOpponentInviteReceived)
    {
      var notification = message.GetNotification<DuelOpponentInviteReceived>();
      var mailMessage =
          new DuelInviteOpponentMailMessage(notification);
      MailReceived(mailMessage);
    }
    else if (message.NotificationType == NotificationCode.DuelChanged)
    {
      var notification = message.GetNotification<DuelChanged>();
      var mailMessage =
          new DuelChangedServerMailMessage(notification);
      MailMessenger.AddMessageToInbox(mailMessage);
    }
    else if (message.NotificationType == NotificationCode.KickedFromDuel)
    {
      var notification = message.GetNotification<KickedFromDuel>();
      var mailMessage =
          new DuelKickedMessage(notification, KickReason.ByLeader);					
      MailMessenger.AddMessageToInbox(mailMessage);
    }
    else if (message.NotificationType == NotificationCode.KickedFromDuelByOtherPeer)
    {
      var notification = message.GetNotification<KickedFromDuelByOtherPeer>();
      var mailMessage =
          new DuelKickedMessage(notification, KickReason.ByOtherPeer);					
      MailMessenger.AddMessageToInbox(mailMessage);
    }
  }

  /// <summary>
  /// Flushes invitations that were deferred because no screen was shown. Each pending field is
  /// cleared around replay, so an invite that defers again is stored anew rather than lost.
  /// </summary>
  public override void MailReceived(ScreenChangedMessage message)
  {
    if (_pendingInvitation != null)
    {
      var pendingInvitation = _pendingInvitation;
      _pendingInvitation = null;
      ProccessInvitation(pendingInvitation);
    }

    if (_pendingInviteMailMessage != null)
    {
      var pendingInviteMailMessage = _pendingInviteMailMessage;
      _pendingInviteMailMessage = null;
      // Only the two duel invite types are replayed. Any other type is dropped, because the field
      // has already been cleared.
      if (pendingInviteMailMessage is DuelInviteOpponentMailMessage)
      {
        MailReceived(pendingInviteMailMessage as DuelInviteOpponentMailMessage);
      }
      else if (pendingInviteMailMessage is DuelInviteMateMailMessage)
      {
        MailReceived(pendingInviteMailMessage as DuelInviteMateMailMessage);
      }
    }
  }

  public void MailReceived(DuelInviteMateMailMessage message)
  {
    // An invite from an incompatible client is rejected on the server before the visibility check.
    // This happens even when the invite would not have been shown.
    if (!CheckClientCompatibility(message.ClientVersion, message.Store))
    {
      RejectIncompatibleVersionInvite(message);
      return;
    }
    if (!InviteCanBeShown(message))
    {
      return;
    }
    // The invite id is recorded once the checks pass, even if DuelId is empty and no popup
    // follows.
    _shownInvites.Add(message.InviteId);
    if (!string.IsNullOrEmpty(message.DuelId))
    {
      var invintation = new MateInviteToDuel(message.ResponsibleId, message.MasterServerAddress, message.MasterServerPort, message.ActualTo, message.DuelId, message.TeamId);
      // The inviter's profile is fetched asynchronously, and the task hands the invitation to
      // ProccessInvitation.
      var task = new GetInviterInfoTask<MateInviteToDuel>(invintation, ProccessInvitation, null);
      task.Execute();
    }
  }

  public void MailReceived(DuelInviteOpponentMailMessage message)
  {
    if (!CheckClientCompatibility(message.ClientVersion, message.Store))
    {
      RejectIncompatibleVersionInvite(message);
      return;
    }
    if (!InviteCanBeShown(message))
    {
      return;
    }
    _shownInvites.Add(message.InviteId);
    if (!string.IsNullOrEmpty(message.DuelId))
    {
      var invintation = new OpponentInviteToDuel(message.ResponsibleId, message.MasterServerAddress, message.MasterServerPort, message.ActualTo, message.DuelId);
      var task = new GetInviterInfoTask<OpponentInviteToDuel>(invintation, ProccessInvitation, null);
      task.Execute();
    }
  }
  #endregion
  
  /// <summary>
  /// A null invitee produces the admin-invite popup, which uses the admin texts but the mate accept
  /// and hide handlers. Otherwise the variant follows _currentInvitation: a MateInviteToDuel gets
  /// the team-invite texts, and an OpponentInviteToDuel gets the duel texts. Any other type, or
  /// null, returns null.
  /// </summary>
  protected override ConfirmationPopupWithPlayerInfo ShowInvitation(PlayerProfile invitee)
  {
    if (invitee == null)
    {
      return ConfirmationPopupWithPlayerInfo.Create(Localization.GetText(DuelInvitationController.AdminInviteDescriptionTag, false), Localization.GetText(DuelInvitationController.AdminInviteTitleTag, true),
          null,
          TryToAcceptMate, Localization.GetText(DuelInvitationController.MateInviteOkButtonTag, true), HideMateInvitation, Localization.GetText(DuelInvitationController.InviteCancelButtonTag, true),
          ButtonDecisionColor.Good, false, true, ConfirmationPopupWithPlayerInfo.PopupType.Duel) as ConfirmationPopupWithPlayerInfo;
    }
    else
    {
      if (_currentInvitation is MateInviteToDuel)
      {
        return ConfirmationPopupWithPlayerInfo.Create(Localization.GetText(DuelInvitationController.MateInviteDescriptionTag, false), Localization.GetText(DuelInvitationController.MateInviteTitleTag, false),
            invitee,
            TryToAcceptMate, Localization.GetText(DuelInvitationController.MateInviteOkButtonTag, true), HideMateInvitation, Localization.GetText(DuelInvitationController.InviteCancelButtonTag, true),
            ButtonDecisionColor.Good, false, true, ConfirmationPopupWithPlayerInfo.PopupType.Duel) as ConfirmationPopupWithPlayerInfo;
      }
      else if (_currentInvitation is OpponentInviteToDuel)
      {
        return ConfirmationPopupWithPlayerInfo.Create(Localization.GetText(DuelInvitationController.OpponentInviteDescriptionTag, false), Localization.GetText(DuelInvitationController.OpponentInviteTitleTag, false),
            invitee,
            TryToAcceptOpponent, Localization.GetText(DuelInvitationController.OpponenInviteOkButtonTag, true), HideOpponentInvitation, Localization.GetText(DuelInvitationController.InviteCancelButtonTag, true),
            ButtonDecisionColor.Good, false, true, ConfirmationPopupWithPlayerInfo.PopupType.Duel) as ConfirmationPopupWithPlayerInfo;
      }
    }
    return null;
  }

  /// <summary>
  /// Stops the invitation coroutine and locks the popup's close button while the connection is
  /// prepared. When the player already has a valid duel with the invited id, onSuccess runs at once
  /// and no reconnect happens. Otherwise the master server is switched to the invite's address and
  /// the hangar client reconnects. A failed reconnect goes to JoinToProperGameClusterFailed.
  /// </summary>
  private void SetCurrentServer(Action onSuccess)
  {
    StopInvitationCoroutine();
    SetLockPopupCloseButton(true);

    if (DuelManager.HasValidDuel && string.Equals(PlayerContext.DuelManager.Duel.Id, _currentInvitation.DuelId))
    {
      onSuccess.SafeInvoke();
      return;
    }
    ApplicationContext.MasterServerManager.SetCurrentServer(_currentInvitation.ServerAddress, _currentInvitation.ServerPort);
    ApplicationContext.HangarClient.ReconnectToCurrent(onSuccess, JoinToProperGameClusterFailed, false);
  }

  private void TryToAcceptMate()
  {
    SetCurrentServer(AcceptMateInvite);
  }

  private void TryToAcceptOpponent()
  {
    SetCurrentServer(AcceptOpponentInvite);
  }

  /// <summary>
  /// Sends the reject with no callbacks and does not wait for a reply. It then hides the popup and
  /// clears the current invitation.
  /// </summary>
  private void HideOpponentInvitation()
  {
    if (_currentInvitation != null && !string.IsNullOrEmpty(_currentInvitation.DuelId))
    {
      PlayerContext.DuelManager.RejectOpponentInvite(_currentInvitation.DuelId, null, null, null);
    }
    HidePopup();
    _currentInvitation = null;
  }

  /// <summary>
  /// Admin invites also use this handler. If the current invitation is not a MateInviteToDuel, the
  /// popup is only hidden and no server reject is sent.
  /// </summary>
  private void HideMateInvitation()
  {
    if (_currentInvitation != null && !string.IsNullOrEmpty(_currentInvitation.DuelId))
    {
      var currentInvECast = _currentInvitation as MateInviteToDuel;
      if (currentInvECast != null)
      {
        PlayerContext.DuelManager.RejectMateInvite(currentInvECast.DuelId, currentInvECast.TeamId, null, null, null);
      }
    }
    HidePopup();
    _currentInvitation = null;
  }

  /// <summary>
  /// Runs after SetCurrentServer succeeds. If the current invitation is no longer a mate invite,
  /// failure is reported through OnAcceptInviteFail with ResponseError.Unknown, so the popup still
  /// closes and an error is shown.
  /// </summary>
  private void AcceptMateInvite()
  {
    var inviteECast = _currentInvitation as MateInviteToDuel;
    if (inviteECast == null)
    {
      OnAcceptInviteFail(0, ResponseError.Unknown, null);
      return;
    }
    _acceptHolder = PlayerContext.DuelManager.AcceptMateInvite(inviteECast.DuelId, inviteECast.TeamId, OnAcceptInviteSuccess, OnAcceptInviteFail);
  }

  private void AcceptOpponentInvite()
  {
    var inviteECast = _currentInvitation as OpponentInviteToDuel;
    if (inviteECast == null)
    {
      OnAcceptInviteFail(0, ResponseError.Unknown, null);
      return;
    }
    _acceptHolder = PlayerContext.DuelManager.AcceptOpponentInvite(inviteECast.DuelId, OnAcceptInviteSuccess, OnAcceptInviteFail);
  }

  /// <summary>
  /// Releases the accept handle before hiding the popup. The duel screen is opened only when the
  /// core UI is present.
  /// </summary>
  private void OnAcceptInviteSuccess()
  {
    Holder.SafeRelease(ref _acceptHolder);
    HidePopup();
    if (MenuContext.CoreGameUI != null && MenuContext.CoreGameUI.IsPresent)
    {
      TrySwitchToDuelScreen();
    }
  }

  /// <summary>
  /// While the screens manager is mid-transition, showing the duel screen is deferred to the next
  /// OnScreenShown event.
  /// </summary>
  private void TrySwitchToDuelScreen()
  {
    if (!MenuContext.CoreGameUI.UIRoot.ScreensManager.InTransition)
    {
      UIScreen.Show(ScreensManager.Screens.Duel, null);
    }
    else
    {
      MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown += SwitchToDuelScreenAfterTransition;
    }
  }

  /// <summary>
  /// Unsubscribes first, so the handler fires only once per deferral.
  /// </summary>
  private void SwitchToDuelScreenAfterTransition(UIScreen screen)
  {
    MenuContext.CoreGameUI.UIRoot.ScreensManager.OnScreenShown -= SwitchToDuelScreenAfterTransition;
    UIScreen.Show(ScreensManager.Screens.Duel, null);
  }

  private void OnAcceptInviteFail(int status, ResponseError code, ErrorMessage message)
  {
    Holder.SafeRelease(ref _acceptHolder);
    HidePopup();
    DuelErrorPopup.CreateInviteAcceptError(code);
  }

  /// <summary>
  /// A reconnect failure shows the generic duel error and closes the popup. The accept handle is
  /// not touched, since no accept was sent.
  /// </summary>
  private void JoinToProperGameClusterFailed(PeerTaskFailReason failReason)
  {
    DuelErrorPopup.CreateCommon();
    HidePopup();
  }

  /// <summary>
  /// Opponent invites carry team id -1. The rejection reason sends this client's build version and
  /// platform. Only success removes the request from _requests, since no failure callback is given,
  /// so a failed request stays listed until End.
  /// </summary>
  private void RejectIncompatibleVersionInvite(DuelInviteMailMessage message)
  {
    var teamId = message is DuelInviteMateMailMessage ? ((DuelInviteMateMailMessage)message).TeamId : -1;
    var reason = new IncompatibleVersionInviteRejectionReason
    {
      BuildVersion = NetworkManager.instance.gameVersion,
      Store = NetworkManager.instance.platform
    };
    var isMate = message is DuelInviteMateMailMessage;
    var request = new RejectDuelInviteRequest(message.DuelId, teamId, reason, isMate, sender => _requests.Remove(sender), null, -1);
    _requests.Add(request);
    request.Start();
  }

  /// <summary>
  /// Adds duel rules on top of the base checks. The invite is hidden when the player's current duel
  /// is already in game or has a start countdown (MillisTillGameStart set), or when the player is
  /// in an active squad. For example, an idle duel with no squad lets the invite through.
  /// </summary>
  protected override bool InviteCanBeShown(InviteMailMessage message)
  {
    if (!base.InviteCanBeShown(message))
    {
      return false;
    }
    if (DuelManager.HasValidDuel)
    {
      if (PlayerContext.DuelManager.Duel.State.InGame != null || PlayerContext.DuelManager.Duel.State.MillisTillGameStart.HasValue)
      {
        return false;
      }
    }

    if (SquadManager.HasActiveSquad)
    {
      return false;
    }
    return true;
  }

  /// <summary>
  /// Defers when the core UI is missing or not present, or when no screen is current. Otherwise the
  /// invitation is shown only if it has a duel id and at least one second remains before ActualTo;
  /// an expired one is dropped silently. _currentInvitation is assigned before
  /// SetCurrentInvintation so that ShowInvitation and the handlers read this invitation.
  /// </summary>
  private void ProccessInvitation(UnifiedInviteToDuel invitation)
  {
    if (MenuContext.CoreGameUI == null || !MenuContext.CoreGameUI.IsPresent || MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen == null)
    {
      _pendingInvitation = invitation;
      return;
    }

    var secondsLeft = GetSecondsLeft(invitation.ActualTo);
    if (!string.IsNullOrEmpty(invitation.DuelId) && secondsLeft >= 1)
    {
      _currentInvitation = invitation;
      SetCurrentInvintation(invitation);
    }
  }

  /// <summary>
  /// Retriable reject request that carries a rejection reason. DoRequest chooses the mate or
  /// opponent reject by _isMate, and the base Request drives retries and timeouts.
  /// </summary>
  public class RejectDuelInviteRequest : Request<RejectDuelInviteRequest>
  {
    private readonly string _duelId;
    private readonly int _teamId;
    private readonly InviteRejectionReason _reason;
    private readonly bool _isMate;

    public RejectDuelInviteRequest(string duelId, int teamId, InviteRejectionReason reason, bool isMate, OnSuccess onSuccess, OnFailure onFailure, int retryCount, float[] timeouts = null)
        : base(onSuccess, onFailure, retryCount, timeouts)
    {
      _duelId = duelId;
      _reason = reason;
      _isMate = isMate;
      _teamId = teamId;
    }

    protected override Holder DoRequest(Action onSuccess, ErrorCallback onFailure)
    {
      if (_isMate)
      {
        return PlayerContext.DuelManager.RejectMateInvite(_duelId, _teamId, onSuccess, onFailure, _reason);
      }
      return PlayerContext.DuelManager.RejectOpponentInvite(_duelId, onSuccess, onFailure, _reason);
    }
  }
}
