/*
 * Keeps the lab, quest and clan badge counts in step with the server and announces each change as
 * a BadgeUpdatedMessage. A fetch is triggered on resume from pause, on clan application-accepted
 * or greeting notifications, when the hangar client becomes ready, and at scheduled update points.
 * Update points are delays turned into times on an internal seconds clock; they are kept sorted
 * and consumed by a coroutine that ticks once a second and exits when none remain. Only one
 * BadgeRequest is tracked at a time, so triggers that arrive while one is pending are dropped.
 * Begin must run before AddUpdatePoint, because Begin creates the point list.
 */
using System;
using Game.Mail;
using Game.Requests;
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using GooglePlayGames.Native.PInvoke;
using UnityEngine;
using ClanNotificationType = BattleMechs.Client.Api.V1.NotificationType;

namespace Game.Core {
    public class BadgesUpdateService : PausableController, IMailSubscriber<ClanNotificationReceived>,
        IMailSubscriber<HangarClientStateChanged> {
        /// <summary>
        /// Each setter posts a message only when the value actually changes, so a response that
        /// repeats the old counts posts nothing.
        /// </summary>
        public int labBadge {
            get { return _labBadge; }
            private set {
                if (_labBadge != value) {
                    _labBadge = value;
                    MailMessenger.AddMessageToInbox(new BadgeUpdatedMessage(BadgeID.Lab, _labBadge));
                }
            }
        }

        public int questBadge {
            get { return _questBadge; }
            private set {
                if (_questBadge != value) {
                    _questBadge = value;
                    MailMessenger.AddMessageToInbox(new BadgeUpdatedMessage(BadgeID.Quest, _questBadge));
                }
            }
        }

        public int clanBadge {
            get { return _clanBadge; }
            set {
                if (_clanBadge != value) {
                    _clanBadge = value;
                    MailMessenger.AddMessageToInbox(new BadgeUpdatedMessage(BadgeID.Clan, _clanBadge));
                }
            }
        }


        private int _labBadge;
        private int _questBadge;
        private int _clanBadge;

        private Coroutine _badgesUpdatingHandle;

        private BadgeRequest _badgeRequest;

        /// <summary>
        /// Whole seconds counted by the coroutine since it was launched; reset to zero when the
        /// schedule empties.
        /// </summary>
        private float _elapsedTime;

        private List<UpdatePoint> _updatePoints;

        public override void Begin() {
            base.Begin();

            _updatePoints = new List<UpdatePoint>();

            MailMessenger.Subscribe<ClanNotificationReceived>(this);
            MailMessenger.Subscribe<HangarClientStateChanged>(this);
        }

        public override void End() {
            //this is for a case when application quits without Stop method execution
            if (badgesUpdatingLaunched)
                FinishBadgesUpdating();

            Request.Stop(ref _badgeRequest);

            MailMessenger.Unsubscribe<ClanNotificationReceived>(this);
            MailMessenger.Unsubscribe<HangarClientStateChanged>(this);

            _updatePoints.Clear();
            _updatePoints = null;

            base.End();
        }

        public override void MailReceived(AppPauseMessage message) {
            if (!message.Pause) {
                DoRequest();
            }
        }

        public void MailReceived(ClanNotificationReceived message) {
            if (message.NotificationType == ClanNotificationType.CLAN_APPLICATION_ACCEPTED ||
                message.NotificationType == ClanNotificationType.CLAN_GREETING_MESSAGE) {
                DoRequest();
            }
        }

        public void MailReceived(HangarClientStateChanged message) {
            if (message.State == HangarClientState.READY) {
                Update();
            }
        }

        /// <summary>
        /// Example: with _elapsedTime 3 and time 5, the point is stored at 8 and inserted before
        /// the first point due at 8 or later, so the list stays in ascending order. Negative delays
        /// are ignored.
        /// </summary>
        public void AddUpdatePoint(float time, string tag) {
            if (time < 0f) {
                return;
            }

            time += _elapsedTime;

            var refTimeIndex = _updatePoints.FindIndex(
                delegate(UpdatePoint updatePoint) { return updatePoint.time >= time; });

            if (refTimeIndex == -1) {
                refTimeIndex = _updatePoints.Count;
            }

            _updatePoints.Insert(refTimeIndex, new UpdatePoint() {time = time, tag = tag});

            // Starts the coroutine only if it is not already running; a running loop picks up the
            // new point on its own.
            if (!badgesUpdatingLaunched) {
                LaunchBadgesUpdating();
            }
        }

        /// <summary>
        /// Removing every point does not stop the coroutine at once; it exits after its next tick
        /// finds the list empty.
        /// </summary>
        public void RemoveUpdatePoints(string tag) {
            _updatePoints.RemoveAll(delegate(UpdatePoint updatePoint) { return updatePoint.tag == tag; });
        }

        /// <summary>
        /// A zero delay is due at the current clock value, so the fetch happens on the next
        /// one-second tick rather than immediately.
        /// </summary>
        public void Update() {
            AddUpdatePoint(0f, "sysreq");
        }
        
        #region service

        private IEnumerator BadgesUpdating() {
            var oneSecondWait = new WaitForSeconds(1f);
            while (_updatePoints.Count != 0) {
                yield return oneSecondWait;
                ++_elapsedTime;
                // Fires every point that has come due this tick. While a request is pending,
                // DoRequest does nothing, so several due points still produce a single fetch.
                while (_updatePoints.Count != 0 && _updatePoints[0].time <= _elapsedTime) {
                    DoRequest();
                    _updatePoints.RemoveAt(0);
                }
            }
            // Clearing the handle and the clock lets the next AddUpdatePoint relaunch the
            // coroutine with times measured from zero.
            _badgesUpdatingHandle = null;
            _elapsedTime = 0f;
        }

        private bool badgesUpdatingLaunched {
            get { return _badgesUpdatingHandle != null; }
        }

        private void LaunchBadgesUpdating() {
            _badgesUpdatingHandle =
                ApplicationContext.CoroutineRunner.Start(BadgesUpdating());
        }

        private void FinishBadgesUpdating() {
            ApplicationContext.CoroutineRunner.Stop(_badgesUpdatingHandle);
        }

        #endregion

        /// <summary>
        /// When forced, a pending request is stopped and replaced; otherwise a pending request
        /// turns the call into a no-op.
        /// </summary>
        private void DoRequest(bool forced = false) {
            if (_badgeRequest != null) {
                if (forced) {
                    _badgeRequest.Stop();
                    _badgeRequest = null;
                }
                else
                    return;
            }

            _badgeRequest = new BadgeRequest(OnBadgeSuccess);
            _badgeRequest.Start();

            // The null check covers the case where OnBadgeSuccess has already cleared the field
            // during Start. A request that is already closed is dropped so it does not block later
            // calls.
            if (_badgeRequest != null && _badgeRequest.IsClosed()) {
                _badgeRequest = null;
            }
        }

        void OnBadgeSuccess(BadgeRequest sender) {
            // Cleared first so a new request can start. The values then go through the setters, so
            // each changed badge posts its own message.
            _badgeRequest = null;
            var resp = sender.Response;
            
            labBadge = resp.labBadge;
            questBadge = resp.questBadge;
            clanBadge = resp.clanBadge;
        }

        private struct UpdatePoint {
            public string tag;
            public float time;
        }
    }

    public class BadgeUpdatedMessage : MailMessage {
        public BadgeUpdatedMessage(BadgeID badgeID, int value) : base(StorageType.IMMEDIATE_NOTIFICATION,
            GenMessageId(typeof(BadgeUpdatedMessage).ToString())) {
            this.badgeID = badgeID;
            this.value = value;
        }

        public BadgeID badgeID { get; private set; }
        public int value { get; private set; }
    }

    sealed class BadgeRequest : Request<BadgeResponseMessage, BadgeRequest> {
        private static readonly float[] _timeouts = new float[] {5, 10, 10, 10, 30};

        public BadgeRequest(OnSuccess onSuccess) : base(onSuccess, null, -1, _timeouts) {
        }

        /// <summary>
        /// Reads both LastModificationViewed values from MenuContext each time a request is sent.
        /// </summary>
        protected override Holder DoRequest(Action<BadgeResponseMessage> onSuccess, ErrorCallback onFailure) {
            return RestApiClient.CommonResource.Badge(MenuContext.QuestsManager.LastModificationViewed,
                MenuContext.ClanController.LastModificationViewed, onSuccess, onFailure);
        }
    }
}
