/*
 * Shared base for services that show incoming invitations as a countdown popup. Derived classes
 * turn an InviteMailMessage into a UnifiedInvite subtype, check it with InviteCanBeShown, fill its
 * Inviter through GetInviterInfoTask and pass it to SetCurrentInvintation. That call closes any
 * previous popup and starts ShowInvitationWithTimer, which asks the derived ShowInvitation for a
 * popup and refreshes its timer until ActualTo passes. Because _popup and _invitationCoroutine are
 * single fields, one invitation is on screen at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using static BattleMechs.Client.RestApiClient;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Network;
using UnityEngine;

namespace GameUI
{
    public abstract class BaseInvitationController : Service, IMailSubscriber<ScreenChangedMessage>
    {       
        private ConfirmationPopupWithPlayerInfo _popup;
        private Coroutine _invitationCoroutine;
        /// <summary>
        /// Set by InviteCanBeShown when the menu UI is not ready, so a derived class can retry the
        /// message later; only the latest such message is kept.
        /// </summary>
        protected InviteMailMessage _pendingInviteMailMessage;
        /// <summary>
        /// InviteCanBeShown rejects any invite id in this set; this class never adds to it, so
        /// derived classes record the ids they have shown.
        /// </summary>
        protected HashSet<string> _shownInvites = new HashSet<string>();

#region INVIATAIONS_DATA_PROVIDER
        protected class UnifiedInvite
        {
            public UnifiedInvite(string inviteeId, string serverAddress, int serverPort, DateTime actualTo)
            {
                InviteeId = inviteeId;
                ServerAddress = serverAddress;
                ServerPort = serverPort;
                ActualTo = actualTo;
                ApiV2 = true;
            }

            public PlayerProfile Inviter              { get; set; }
            public DateTime      ActualTo             { get; private set; }
            public string        InviteeId            { get; private set; }
            public string        ServerAddress        { get; private set; }
            public int           ServerPort           { get; private set; }
            public string        Server
            {
                // Joins host and port, e.g. ServerAddress "host" and ServerPort 7777 give
                // "host:7777".
                get { return ServerAddress + ":" + ServerPort; }
            }
            public bool          ApiV2                { get; private set; }
        }

        protected class UnifiedInviteToSquad : UnifiedInvite
        {
            public UnifiedInviteToSquad(string inviteeId, string serverAddress, int serverPort, DateTime actualTo, string squadId)
                : base(inviteeId, serverAddress, serverPort, actualTo)
            {
                SquadId = squadId;
            }

            public string SquadId { get; private set; }
        }

        protected class UnifiedInviteToDuel : UnifiedInvite
        {
            public UnifiedInviteToDuel(string inviteeId, string serverAddress, int serverPort, DateTime actualTo, string duelId)
                : base(inviteeId, serverAddress, serverPort, actualTo)
            {
                DuelId = duelId;
            }

            public string DuelId { get; private set; }
        }

        protected class MateInviteToDuel : UnifiedInviteToDuel
        {
            public MateInviteToDuel(string inviteeId, string serverAddress, int serverPort, DateTime actualTo, string duelId, int teamId)
                : base(inviteeId, serverAddress, serverPort, actualTo, duelId)
            {
                TeamId = teamId;
            }

            public int TeamId { get; private set; }
        }

        protected class OpponentInviteToDuel : UnifiedInviteToDuel
        {
            public OpponentInviteToDuel(string inviteeId, string serverAddress, int serverPort, DateTime actualTo, string duelId)
                : base(inviteeId, serverAddress, serverPort, actualTo, duelId)
            {
            }
        }


        /// <summary>
        /// Looks up the profile for the invite's InviteeId through the friends API and stores it as
        /// Inviter, then passes the same invite object, cast back to T, to onFinish.
        /// </summary>
        protected class GetInviterInfoTask<T> : HangarApiTask where T : UnifiedInvite
        {
            private UnifiedInvite _invitation;
            private Action<T> _onFinish;

            public GetInviterInfoTask(T invitation, Action<T> onFinish, Action onError)
                : base(onError)
            {
                _invitation = invitation;
                _onFinish = onFinish ?? ((a) => { });
            }

            protected override Holder ExecuteApiCall()
            {
                // With no id to look up, the invite is finished at once with Inviter unset, and no
                // request is made (null holder).
                if (string.IsNullOrEmpty(_invitation.InviteeId))
                {
                    _onFinish(((T) _invitation));
                    return null;
                }
                return RestApiClient.FriendResource.GetFriendsInfo(new List<string>() {_invitation.InviteeId}, OnSuccess, OnError);
            }

            private void OnSuccess(GetPlayersResponse responce)
            {
                // Exactly one player must come back for the single requested id; a null response,
                // none or several all go to the error callback.
                if (responce == null || responce.Players.Count == 0 || responce.Players.Count > 1)
                {
                    onError();
                    return;
                }
                _invitation.Inviter = responce.Players[0];
                _onFinish(((T) _invitation));
            }
        }

#endregion

        public override void Begin()
        {            
            SubscribeToEvents();
        }

        public override void End()
        {
            UnsibscribeFromEvents();
        }

        protected virtual void SubscribeToEvents()
        {
            MailMessenger.Subscribe<ScreenChangedMessage>(this);            
        }

        protected virtual void UnsibscribeFromEvents()
        {
            MailMessenger.Unsubscribe<ScreenChangedMessage>(this);
        }

        public virtual void MailReceived(ScreenChangedMessage message)
        {
        }

        protected int GetSecondsLeft(DateTime actualTo)
        {
            // Converts server time to local before subtracting; the cast truncates toward zero, so
            // 4.7 s left gives 4 and a passed deadline gives zero or less.
            return (int)(actualTo - ServerTimeUtils.LocalTimeFromServerTime()).TotalSeconds;
        }

        /// <summary>
        /// Derived classes override this to build the popup; ShowInvitationWithTimer calls methods
        /// on the result without a null check, so it must return a popup.
        /// </summary>
        protected virtual ConfirmationPopupWithPlayerInfo ShowInvitation(PlayerProfile invitee)
        {
            return null;
        }

        protected IEnumerator ShowInvitationWithTimer(DateTime actualTo, PlayerProfile invitee)
        {
            _popup = ShowInvitation(invitee);
            int secondsLeft;
            // A do-while, so the timer text is set at least once even when the deadline has
            // already passed; it is polled twice a second until secondsLeft reaches zero or below.
            do
            {
                secondsLeft = GetSecondsLeft(actualTo);
                _popup.SetTimer(UIUtils.GetStringForSeconds(secondsLeft, true));
                yield return new WaitForSeconds(0.5f);
            } while (secondsLeft > 0);
            _popup.Close();
            _invitationCoroutine = null;
        }

        /// <summary>
        /// Returns false when the menu UI is not ready (the message is then kept as pending), when
        /// the matchmaking screen is open, or when the id was already shown; it does not mark the
        /// id as shown.
        /// </summary>
        protected virtual bool InviteCanBeShown(InviteMailMessage message)
        {
            if (!MenuContext.CoreGameUI.IsPresent ||
                MenuContext.CoreGameUI.UIRoot == null || 
                MenuContext.CoreGameUI.UIRoot.ScreensManager == null || 
                MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen == null)
            {
                _pendingInviteMailMessage = message;
                return false;
            }
            if (MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType == ScreensManager.Screens.Matchmaking)
            {
                return false;
            }
            if (_shownInvites.Contains(message.InviteId))
            {
                return false;
            }

            return true;
        }

        protected void SetCurrentInvintation(UnifiedInvite invitation)
        {
            // Closing the old popup first also stops its coroutine, so two countdowns never drive
            // _popup at once.
            HidePopup();
            _invitationCoroutine = ApplicationContext.CoroutineRunner.Start(ShowInvitationWithTimer(invitation.ActualTo, invitation.Inviter));
        }

        protected void StopInvitationCoroutine()
        {
            if (_invitationCoroutine != null)
            {
                ApplicationContext.CoroutineRunner.Stop(_invitationCoroutine);
                _invitationCoroutine = null;
            }
        }

        protected void SetLockPopupCloseButton(bool lockButtons)
        {
            if(_popup != null)
            {
                _popup.LockCloseButtons(lockButtons);
            }
        }

        protected void HidePopup()
        {
            // The coroutine is stopped before the popup closes, so it cannot touch the popup
            // afterwards.
            SetLockPopupCloseButton(false);
            StopInvitationCoroutine();
            
            if(_popup != null)
            {
                _popup.Close();
            }
        }

        protected bool CheckClientCompatibility(string version, string platform)
        {
            try
            {
                // Platform and version must both match; System.Version compares each component, so
                // "1.2" differs from "1.2.0". A string that fails to parse throws and counts as
                // incompatible.
                return platform == NetworkManager.instance.platform && new Version(version) == new Version(NetworkManager.instance.gameVersion);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
