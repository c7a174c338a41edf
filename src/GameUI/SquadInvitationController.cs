/*
 * Takes in squad invitations and shows them in a confirmation popup. Invitations arrive either
 * directly as SquadInviteMailMessage or inside a SquadInviteReceived notification, which is
 * rewrapped and sent down the same path. Invites from an incompatible client are rejected
 * automatically through a tracked RejectSquadInviteRequest. The remaining invites pass
 * InviteCanBeShown, have their inviter info fetched, and are then shown, or parked until the next
 * screen change if no UI screen exists yet. Begin must run before any invite arrives, because it
 * creates the request list that End later stops and discards.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Notifications;
using BattleMechs.Client.Api.V1.Squads2;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Network;
using UnityEngine;

namespace GameUI
{
    public class SquadInvitationController : BaseInvitationController, IMailSubscriber<SquadInviteMailMessage>, IMailSubscriber<SquadNotificationReceived>
    {
        /// <summary>
        /// Localization keys read in ShowInvitation; the accept button uses the button2 key and the
        /// decline button the button1 key.
        /// </summary>
        private const string SquadPopupTitle = "squad/dialogs_squadinvte_title";
        private const string SquadPopupBody = "squad/dialogs_squadinvte_text";
        private const string SquadPopupOkButton = "squad/dialogs_squadinvte_button2";
        private const string SquadPopupCancelButton = "squad/dialogs_squadinvte_button1";

        /// <summary>
        /// Invitation whose inviter info arrived while no UI screen could host the popup; it is
        /// replayed by the ScreenChangedMessage handler, and a newer one overwrites it.
        /// </summary>
        private UnifiedInviteToSquad _pendingInvitation;
        /// <summary>
        /// Invitation currently in the popup. AcceptInvitation and HideInvitation read it;
        /// JoinSquad and HideInvitation clear it.
        /// </summary>
        private UnifiedInviteToSquad _currentInvitation;
        /// <summary>
        /// Automatic rejections still in flight; each one removes itself on success. The list
        /// exists only between Begin and End.
        /// </summary>
        private List<RejectSquadInviteRequest> _requests;

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            MailMessenger.Subscribe<SquadInviteMailMessage>(this);
            MailMessenger.Subscribe<SquadNotificationReceived>(this);
        }

        protected override void UnsibscribeFromEvents()
        {
            base.UnsibscribeFromEvents();
            MailMessenger.Unsubscribe<SquadInviteMailMessage>(this);
            MailMessenger.Unsubscribe<SquadNotificationReceived>(this);
        }

        /// <summary>
        /// The field is copied and cleared before the call on purpose: ProccessInvitation may park
        /// the invitation again if the UI is still missing, and clearing afterwards would drop it.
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
                MailReceived(pendingInviteMailMessage as SquadInviteMailMessage);
            }
        }

        /// <summary>
        /// Only invite notifications are handled; other types are left unread. The message is
        /// marked read before the payload check, so a notification without a payload is consumed
        /// with no effect.
        /// </summary>
        public void MailReceived(SquadNotificationReceived message)
        {
            if (message.NotificationType == NotificationType.SquadInviteReceived)
            {
                MailMessenger.MarkMessageAsRead(message);

                SquadInviteReceived notification = message.GetNotification<SquadInviteReceived>();

                if (notification == null)
                {
                    return;
                }

                // Rewrapping the payload routes it through the same compatibility and visibility
                // checks as a direct invite.
                SquadInviteMailMessage inviteMessage = new SquadInviteMailMessage(notification);
                MailReceived(inviteMessage);
            }
        }

        public void MailReceived(SquadInviteMailMessage message)
        {
            // Marked read first, so even rejected or filtered invites are not delivered again.
            MailMessenger.MarkMessageAsRead(message);

            string clientVersion = message.ClientVersion;
            string platform = message.Store;

            // An incompatible inviter gets an automatic rejection carrying this client's build
            // version and store, and no popup is shown.
            if (!CheckClientCompatibility(clientVersion, platform))
            {
                RejectSquadInviteRequest request = new RejectSquadInviteRequest(
                    message.SquadId,
                    new IncompatibleVersionInviteRejectionReason() {
                        BuildVersion = NetworkManager.instance.gameVersion,
                        Store = NetworkManager.instance.platform
                    },
                    (sender) => {
                        _requests.Remove(sender);
                    },
                    null,
                    -1
                );

                // Tracking the request lets End stop it if the controller shuts down before the
                // server answers.
                _requests.Add(request);
                request.Start();
                return;
            }

            // Only invites that pass these checks are added to _shownInvites.
            if (!InviteCanBeShown(message))
            {
                return;
            }

            _shownInvites.Add(message.InviteId);

            // An invite without a squad id is still recorded as shown but never reaches the popup.
            if (!string.IsNullOrEmpty(message.SquadId))
            {
                var squadId = message.SquadId;
                var masterServerAddress = message.MasterServerAddress;
                var masterServerPort = message.MasterServerPort;
                var actualTo = message.ActualTo;
                var responsibleId = message.ResponsibleId;

                var invitation = new UnifiedInviteToSquad(responsibleId, masterServerAddress, masterServerPort, actualTo, squadId);
                // Inviter info is fetched asynchronously, and ProccessInvitation receives the
                // invitation when it is ready.
                var inviterInfoTask = new GetInviterInfoTask<UnifiedInviteToSquad>(invitation, ProccessInvitation, null);
                inviterInfoTask.Execute();
            }
        }

        /// <summary>
        /// With no core UI, or no current screen, the invitation is parked. Otherwise it is shown
        /// only if it has a squad id and at least one second left before ActualTo. For example, a
        /// GetSecondsLeft result of 0 drops it silently.
        /// </summary>
        void ProccessInvitation(UnifiedInviteToSquad invitation)
        {
            if (MenuContext.CoreGameUI == null || !MenuContext.CoreGameUI.IsPresent || MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen == null)
            {
                _pendingInvitation = invitation;
            }
            else
            {
                int secondsLeft = GetSecondsLeft(invitation.ActualTo);

                if (!string.IsNullOrEmpty(invitation.SquadId) && secondsLeft >= 1)
                {
                    // Stored before the popup is built so the accept and decline callbacks can
                    // find it.
                    _currentInvitation = invitation;
                    SetCurrentInvintation(invitation);
                }
            }
        }

        protected override bool InviteCanBeShown(InviteMailMessage message)
        {
            if (!base.InviteCanBeShown(message))
            {
                return false;
            }
            
            var squadInviteMessage = message as SquadInviteMailMessage;

            if (squadInviteMessage == null)
            {
                return false;
            }

            // These checks apply only while already in a squad. Invites are refused once that
            // squad is in a game, has started matching, or is the very squad being offered.
            if (SquadManager.HasActiveSquad)
            {
                // We are already in a squad that is in matching or battle.
                if (PlayerContext.SquadManager.Squad.Squad.InGame != null
                    || PlayerContext.SquadManager.Squad.Squad.MillisSinceMatchingStart != null
                    || PlayerContext.SquadManager.Squad.SquadID == squadInviteMessage.SquadId)
                {
                    return false;
                }
            }

            // A valid duel blocks every squad invite.
            if (DuelManager.HasValidDuel)
            {
                return false;
            }

            return true;
        }

        public override void Begin()
        {
            base.Begin();

            _requests = new List<RejectSquadInviteRequest>();
        }

        public override void End()
        {
            // Each outstanding rejection is stopped before the list is dropped, so no callback
            // touches the nulled list afterwards.
            _requests.ForEach(request =>
            {
                request.Stop();
            });

            _requests.Clear();
            _requests = null;

            base.End();
        }

        /// <summary>
        /// The close button is locked so the popup cannot be dismissed mid-join. The client is then
        /// pointed at the invitation's master server and the hangar connection is rebuilt;
        /// JoinSquad runs only after that reconnect succeeds.
        /// </summary>
        private void AcceptInvitation()
        {
            StopInvitationCoroutine();
            SetLockPopupCloseButton(true);
            ApplicationContext.MasterServerManager.SetCurrentServer(_currentInvitation.ServerAddress, _currentInvitation.ServerPort);
            ApplicationContext.HangarClient.ReconnectToCurrent(JoinSquad, JoinToProperGameClusterFailed);
        }

        private void JoinSquad()
        {
            // The invitation is cleared right after the join request is issued, so a later
            // HideInvitation will not send a server-side reject for it.
            PlayerContext.SquadManager.Join(_currentInvitation.SquadId, OnJoinedSquad, OnFailedJoiningSquad);
            _currentInvitation = null;
        }

        private void OnJoinedSquad()
        {
            HidePopup();

            // The Squad screen is opened only if the core UI is still present.
            if (MenuContext.CoreGameUI != null && MenuContext.CoreGameUI.IsPresent)
            {
                UIScreen.Show(ScreensManager.Screens.Squad);
            }
        }

        /// <summary>
        /// On a failed reconnect, a generic unknown-state notice replaces the popup, but
        /// _currentInvitation is left set.
        /// </summary>
        private void JoinToProperGameClusterFailed(PeerTaskFailReason failReason)
        {
            SquadNotificationPopup.Create(SquadNotificationPopup.SquadStateEvent.Unknown);
            HidePopup();
        }

        private void OnFailedJoiningSquad(int status, ResponseError code, ErrorMessage message)
        {
            // The close button is unlocked first so that the branches which keep the popup open
            // still let the player dismiss it.
            SetLockPopupCloseButton(false);

            if (status == 500)
            {
                SquadNotificationPopup.Create(SquadNotificationPopup.SquadStateEvent.Unknown);
                HidePopup();
                return;
            }

            switch (code)
            {
                case ResponseError.BadRequest:
                    {
                        // A 403 BadRequest returns silently, leaving the popup open.
                        if (status == 403)
                        {
                            return;
                        }

                        // A 408 BadRequest shows a loading error on top of the invitation popup,
                        // which stays open.
                        if (status == 408)
                        {
                            ErrorPopup.Create(Localization.GetText("Loading error"), null, string.Empty);
                            return;
                        }

                        break;
                    }
            }

            // Every other failure shows the squad error popup and closes the invitation.
            SquadNotificationPopup.CreateSquadError(status, code, message);
            HidePopup();
        }

        /// <summary>
        /// Only ApiV2 invitations send a server-side reject, with no callbacks and no reason; the
        /// others are closed locally only.
        /// </summary>
        private void HideInvitation()
        {
            if (_currentInvitation != null && _currentInvitation.ApiV2)
            {
                if (PlayerContext.SquadManager != null && !string.IsNullOrEmpty(_currentInvitation.SquadId))
                {
                    PlayerContext.SquadManager.RejectInvite(_currentInvitation.SquadId, null, null, null);
                }
            }

            HidePopup();
            _currentInvitation = null;
        }

        protected override ConfirmationPopupWithPlayerInfo ShowInvitation(PlayerProfile invitee)
        {
            // Accept is wired to AcceptInvitation and decline to HideInvitation. The as cast
            // yields null if Create returns a different popup type.
            return ConfirmationPopupWithPlayerInfo.Create(
                            Localization.GetText(SquadPopupBody),
                            Localization.GetText(SquadPopupTitle),
                            invitee,
                            AcceptInvitation, Localization.GetText(SquadPopupOkButton, true),
                            HideInvitation, Localization.GetText(SquadPopupCancelButton, true),
                            ButtonDecisionColor.Good,
                            false, true, ConfirmationPopupWithPlayerInfo.PopupType.Squad
                ) as ConfirmationPopupWithPlayerInfo;
        }

        private string ClassName {
            get { return this.GetType().Name; }
        }
    }

    /// <summary>
    /// Wraps SquadManager.RejectInvite as a Request so it can be started, stopped and retried
    /// through the Game.Requests.Request base.
    /// </summary>
    public class RejectSquadInviteRequest : Game.Requests.Request<RejectSquadInviteRequest>
    {
        private string _squadId;
        private InviteRejectionReason _reason;

        public RejectSquadInviteRequest(string squadId, InviteRejectionReason reason, OnSuccess onSuccess, OnFailure onFailure, int retryCount, float[] timeouts = null)
            : base(onSuccess, onFailure, retryCount, timeouts)
        {
            _squadId = squadId;
            _reason = reason;
        }

        protected override Holder DoRequest(Action onSuccess, ErrorCallback onFailure)
        {
            // Returns the Holder of the in-flight server call.
            return PlayerContext.SquadManager.RejectInvite(_squadId, onSuccess, onFailure, _reason);
        }
    }
}
