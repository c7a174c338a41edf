/*
 * Base listener for inbox objects that become popups. After every collection update it walks all
 * tracked objects and lets the subclass try to show each one. It also starts server requests that
 * delete inbox records, optionally after registering a transaction, and keeps every in-flight
 * request and transaction holder in a set so OnFinished can stop or release them when the listener
 * ends.
 */
using System.Collections.Generic;
using Game.Core;
using Game.Requests;
using Scripts.Utils;

namespace Game.Inbox
{
    public abstract class PopupsNotificationService<T> : InboxListener<T> where T : InboxObject
    {
        private const int RetryCount = 0;

        public List<T> PopupNotifications => Objects;
        protected abstract void TryShowPopup(T popup);
        /// <summary>
        /// A single timeout value passed, together with zero retries, to every remove request.
        /// </summary>
        private readonly float[] _defaultTimeouts = { 1f };
        private readonly HashSet<RemoveInboxMessages> _removeMessagesRequests = new HashSet<RemoveInboxMessages>();
        private readonly HashSet<Holder> _registerTransactionHolders = new HashSet<Holder>();

        protected override void OnFinished()
        {
            // Stops remove requests still in flight and releases pending transaction registrations
            // before the base listener finishes.
            foreach (var rq in _removeMessagesRequests)
                rq.Stop();

            foreach (var holder in _registerTransactionHolders)
                holder.SafeRelease();

            base.OnFinished();
        }

        protected override void OnCollectionUpdated(int added, int modified, int removed)
        {
            base.OnCollectionUpdated(added, modified, removed);

            TryShowPopups();
        }

        public void TryShowPopups()
        {
            if (PopupNotifications != null)
                for (var i = 0; i < PopupNotifications.Count; i++)
                    TryShowPopup(PopupNotifications[i]);
        }

        public void RegisterTransactionAndRemoveInbox(string profileServerInboxId, string payload,
            string signature, string photonInboxId)
        {
            // The holder is declared before the call so the callback lambda captures the variable
            // and, when it runs later, removes the holder actually returned.
            Holder holder = null;

            holder = MenuContext.RegisterTransactionsService.RegisterTransaction(profileServerInboxId, payload,
                signature, () =>
                {
                    // Once the transaction is registered, the corresponding record is deleted by
                    // its own inbox id, which is separate from the profile server id.
                    RemoveReadInbox(photonInboxId);
                    _registerTransactionHolders.Remove(holder);
                });

            _registerTransactionHolders.Add(holder);
        }

        public void RemoveReadInbox(string inboxId)
        {
            // Each call deletes exactly one record; the request leaves the tracking set on success
            // or failure alike.
            var request = new RemoveInboxMessages(new List<string> {inboxId},
                OnRemoveInboxMessagesSuccess, OnRemoveInboxMessagesFailed, RetryCount, _defaultTimeouts);
            _removeMessagesRequests.Add(request);
            request.Start();
        }

        private void OnRemoveInboxMessagesSuccess(RemoveInboxMessages request)
        {
            _removeMessagesRequests.Remove(request);
        }

        private void OnRemoveInboxMessagesFailed(RemoveInboxMessages request)
        {
            _removeMessagesRequests.Remove(request);
        }
    }
}
