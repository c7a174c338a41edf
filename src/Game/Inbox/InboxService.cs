using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Communication;
using Game.Core;
using Game.Mail;
using UnityEngine;

namespace Game.Inbox
{
    /// <summary>
    /// Keeps the player's hangar inbox: a history cached in a file per player, brought up to date
    /// by fetching the messages newer than the last one seen. Listeners follow it through
    /// InboxServiceLaunched/Finished, FetchLaunched/Canceled/Finished (with the Diff of each fetch)
    /// and InboxReset.
    /// </summary>
    public class InboxService : Service, IMailSubscriber<MessageAddedToInbox>
    {
        private const InboxVersion Version = InboxVersion.V1;

        private IInboxHistory _history;
        private Holder _fetchHolder;

        public bool Launched { get; private set; }

        public bool Fetching
        {
            get { return _fetchHolder != null; }
        }

        public override void Begin()
        {
            _history = InboxHistoryFactory.CreateHistory(Version);
            _history.AssignFileName(Path.Combine(Application.persistentDataPath, "inbox_" + Player.id + ".json"));
            if (!_history.Load())
                _history.Clear();
            if (_history.RemoveOutdatedRecords(ServerTimeUtils.currentServerTime))
                _history.Save();

            Launched = true;
            MailMessenger.Subscribe<MessageAddedToInbox>(this);
            MailMessenger.AddMessageToInbox(new InboxServiceLaunched(this));
            Fetch();
        }

        public override void End()
        {
            CancelFetch();
            MailMessenger.Unsubscribe<MessageAddedToInbox>(this);
            Launched = false;
            MailMessenger.AddMessageToInbox(new InboxServiceFinished(this));
            _history = null;
        }

        public void MailReceived(MessageAddedToInbox message)
        {
            Fetch();
        }

        /// <summary>
        /// Gives a snapshot of the records; fails while the service is not launched.
        /// </summary>
        public void GetRecords(Action<List<IInboxRecord>> onSuccess, Action onFailure)
        {
            if (!Launched)
            {
                if (onFailure != null)
                    onFailure();
                return;
            }

            if (onSuccess != null)
                onSuccess(_history.Records);
        }

        /// <summary>
        /// Asks the server for the messages after the last one seen. A fetch already running is
        /// left to finish.
        /// </summary>
        public void Fetch()
        {
            if (!Launched || Fetching)
                return;

            DateTime? fromDate = null;
            if (_history.LastMsgTimestamp.HasValue)
                fromDate = ServerTimeUtils.GetDateTimeFromTimestamp(_history.LastMsgTimestamp.Value);

            MailMessenger.AddMessageToInbox(new FetchLaunched(this));
            _fetchHolder = RestApiClient.CommunicationResource.GetInboxMessages(null, null, fromDate, null,
                envelops =>
                {
                    _fetchHolder = null;
                    OnFetched(envelops != null ? envelops.ToList() : new List<ChannelMessageEnvelop>());
                },
                (status, code, message) =>
                {
                    _fetchHolder = null;
                    MailMessenger.AddMessageToInbox(new FetchFinished(this, FetchStatus.Failure, null));
                });
        }

        public void CancelFetch()
        {
            if (!Fetching)
                return;

            Holder.SafeRelease(ref _fetchHolder);
            MailMessenger.AddMessageToInbox(new FetchCanceled(this));
        }

        /// <summary>
        /// Forgets every record, in memory and in the cache file.
        /// </summary>
        public void Reset()
        {
            if (!Launched)
                return;

            _history.ClearAndSave();
            MailMessenger.AddMessageToInbox(new InboxReset(this));
        }

        private void OnFetched(List<ChannelMessageEnvelop> envelops)
        {
            if (!Launched)
                return;

            List<IInboxRecord> records = envelops.ConvertAll<IInboxRecord>(e => new InboxRecordV1(e));
            records.Sort((a, b) => a.CreatedAt.CompareTo(b.CreatedAt));

            // A reset from the server drops everything received before it.
            int reset = records.FindLastIndex(r => r.Type == InboxNotificationType.ClientReset);
            if (reset >= 0)
            {
                _history.Clear();
                MailMessenger.AddMessageToInbox(new InboxReset(this));
            }

            Diff diff = _history.Apply(records);
            _history.RemoveOutdatedRecords(ServerTimeUtils.currentServerTime);
            _history.Save();
            MailMessenger.AddMessageToInbox(new FetchFinished(this, FetchStatus.Success, diff));
        }
    }
}
