/*
 * Base for services that mirror the inbox as wrapper objects of type T, one for each tracked
 * record, and report changes to subclasses through virtual hooks. Begin subscribes to inbox and
 * fetch mail, creates the wrapper map, and then pulls the full record list if the inbox service
 * exists. End unsubscribes and drops every wrapper. A full pull rebuilds the wrapper set to match
 * the records, while a finished fetch applies only its Diff. Subclasses pick the record types to
 * track and how each wrapper is built, and react in AttachObject, DetachObject and
 * OnCollectionUpdated.
 */
using System.Collections.Generic;

using Game.Core;
using Game.Mail;

namespace Game.Inbox
{
    public abstract class InboxListener<T> : Service,
        IMailSubscriber<FetchLaunched>, IMailSubscriber<FetchCanceled>, IMailSubscriber<FetchFinished>,
        IMailSubscriber<InboxServiceLaunched>, IMailSubscriber<InboxServiceFinished>, IMailSubscriber<InboxReset>
        where T : InboxObject
    {
        #region Fields
        /// <summary>
        /// Keyed by record object; it exists only between Launch and Finish and is null otherwise.
        /// </summary>
        private Dictionary<IInboxRecord, T> _objects;
        #endregion

        #region Properties
        public InboxService Inbox
        {
            // Read from MenuContext on each access, so it can be null before the inbox service is
            // set up; OnLaunched checks for that.
            get { return MenuContext.InboxService; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Sealed so that Launch always runs before OnLaunched; subclasses extend Launch or
        /// OnLaunched instead.
        /// </summary>
        public sealed override void Begin()
        {
            Launch();
            OnLaunched();
        }

        public sealed override void End()
        {
            Finish();
            OnFinished();
        }

        public void MailReceived(FetchLaunched mailMessage)
        {
            OnFetchingLaunched();
        }

        public void MailReceived(FetchCanceled mailMessage)
        {
            OnFetchingCanceled();
        }

        public void MailReceived(FetchFinished mailMessage)
        {
            // A fetch may finish without a diff, and OnFetchingFinished still runs in that case.
            Diff diff = mailMessage.Diff;
            if (diff != null)
                Apply(diff);

            OnFetchingFinished();
        }

        public void MailReceived(InboxServiceLaunched mailMessage)
        {
            // A newly launched inbox service triggers a full resync of the wrappers.
            Pull();
            OnInboxServiceLaunched();
        }

        public void MailReceived(InboxServiceFinished mailMessage)
        {
            Clear();
            OnInboxServiceFinished();
        }

        public void MailReceived(InboxReset mailMessage)
        {
            Clear();
            OnInboxReset();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Copy of the current wrappers, or an empty list while the map is null outside Launch and
        /// Finish.
        /// </summary>
        protected List<T> Objects { get { return _objects != null ? new List<T>(_objects.Values) : new List<T>(); } }
        
        /// <summary>
        /// Each wrapper is detached, then one update callback reports all of them as removed. The
        /// keys are copied first because RemoveObject changes the dictionary during the walk.
        /// </summary>
        protected void Clear()
        {
            if (_objects.Count == 0)
                return;

            int removed = _objects.Count;
            List<IInboxRecord> keys = new List<IInboxRecord>(_objects.Keys);
            keys.ForEach(RemoveObject);
            OnCollectionUpdated(0, 0, removed);
        }

        /// <summary>
        /// Overrides must call this base so the map exists before any mail arrives.
        /// </summary>
        protected virtual void Launch()
        {
            MailMessenger.Subscribe<InboxReset>(this);
            MailMessenger.Subscribe<FetchLaunched>(this);
            MailMessenger.Subscribe<FetchCanceled>(this);
            MailMessenger.Subscribe<FetchFinished>(this);
            MailMessenger.Subscribe<InboxServiceLaunched>(this);
            MailMessenger.Subscribe<InboxServiceFinished>(this);

            _objects = new Dictionary<IInboxRecord, T>();
        }

        protected virtual void Finish()
        {
            MailMessenger.Unsubscribe<InboxReset>(this);
            MailMessenger.Unsubscribe<FetchLaunched>(this);
            MailMessenger.Unsubscribe<FetchCanceled>(this);
            MailMessenger.Unsubscribe<FetchFinished>(this);
            MailMessenger.Unsubscribe<InboxServiceLaunched>(this);
            MailMessenger.Unsubscribe<InboxServiceFinished>(this);
            
            // Clear runs before the map is nulled so DetachObject sees every wrapper.
            Clear();
            _objects = null;
        }

        protected virtual void AttachObject(T o)
        {
        }

        protected virtual void DetachObject(T o)
        {
        }

        protected virtual void OnInboxReset()
        {
        }

        protected virtual void OnFetchingLaunched()
        {
        }

        protected virtual void OnFetchingCanceled()
        {
        }

        protected virtual void OnFetchingFinished()
        {
        }

        protected virtual void OnInboxCollectionUpdated()
        {
        }

        protected virtual void OnInboxServiceLaunched()
        {
        }

        protected virtual void OnInboxServiceFinished()
        {
        }

        protected virtual void OnPullFinished()
        {
        }

        protected virtual void OnCollectionUpdated(int added, int modified, int removed)
        {
        }

        protected virtual void OnLaunched()
        {
            if (Inbox != null)
                Pull();
        }

        protected virtual void OnFinished()
        {
        }
        #endregion

        #region Private Methods
        private void CreateObject(IInboxRecord r)
        {
            T o = CreateWrapper(r);
            // The record is set after the wrapper is built, which fires the wrapper's
            // OnInboxRecordChanged.
            o.InboxRecord = r;
            _objects.Add(r, o);

            AttachObject(o);
        }

        private void RemoveObject(IInboxRecord r)
        {
            T o = _objects[r];
            DetachObject(o);
            _objects.Remove(r);
        }

        private void Pull()
        {
            // Only the success callback does anything; on failure the wrappers stay as they were.
            Inbox.GetRecords
            (
                delegate(List<IInboxRecord> records)
                {
                    Apply(records);
                    OnPullFinished();
                },
                delegate()
                {
                }
            );
        }

        /// <summary>
        /// Full resync. Example: with wrappers for A, B and C and a pull that returns B, C and D, B
        /// and C are kept and counted as modified (2), A is removed (1) and D is created (1), so
        /// the update reports 1, 2, 1. If nothing was added or removed, the callback is skipped
        /// even when modified is nonzero.
        /// </summary>
        private void Apply(List<IInboxRecord> records)
        {
            records = records.FindAll(r => IsTypeTracked(r.Type));

            int added = 0, modified = 0, removed = 0;

            Dictionary<IInboxRecord, T> objects = new Dictionary<IInboxRecord, T>();
            records.ForEach(r => {if (_objects.ContainsKey(r)) objects.Add(r, _objects[r]);});

            modified = objects.Count;
            removed = _objects.Count - modified;

            List<IInboxRecord> keys = new List<IInboxRecord>(_objects.Keys);
            // Keys are copied because RemoveObject changes the dictionary.
            keys.ForEach(r => {if (!objects.ContainsKey(r)) RemoveObject(r);});

            records.ForEach(delegate(IInboxRecord r)
                {
                    if(!_objects.ContainsKey(r))
                    {
                        CreateObject(r);
                        added++;
                    }
                }
            );

            if (added + removed != 0)
                OnCollectionUpdated(added, modified, removed);
        }

        /// <summary>
        /// Incremental update from a fetch diff. Added creates a wrapper and Removed detaches and
        /// deletes one. Modified is only counted, because the wrapper already holds the changed
        /// record object.
        /// </summary>
        private void Apply(Diff diff)
        {
            List<IInboxRecord> records = new List<IInboxRecord>(diff.Records.Keys);
            records = records.FindAll(r => IsTypeTracked(r.Type));
            
            int added = 0, modified = 0, removed = 0;
            records.ForEach(delegate(IInboxRecord r)
                {
                    switch (diff.Records[r])
                    {
                        case Diff.RecordStatus.Added:
                            CreateObject(r);
                            added++;
                            break;
                        case Diff.RecordStatus.Modified:
                            modified++;
                            break;
                        case Diff.RecordStatus.Removed:
                            RemoveObject(r);
                            removed++;
                            break;
                    }
                }
            );

            // Unlike the full resync, a diff with only modifications still raises the update
            // callback.
            if (added + modified + removed != 0)
                OnCollectionUpdated(added, modified, removed);
        }
        #endregion

        #region Abstract methods
        /// <summary>
        /// Called with the record's Type string; untracked records get no wrapper and are left out
        /// of every count.
        /// </summary>
        protected abstract bool IsTypeTracked(string type);
        protected abstract T CreateWrapper(IInboxRecord record);
        #endregion
    }

    /// <summary>
    /// Mail message base that carries the inbox service it concerns.
    /// </summary>
    public abstract class InboxMailMessage : MailMessage
    {
        protected InboxMailMessage(StorageType storage, string id, InboxService inbox)
            : base(storage, id)
        {
            Inbox = inbox;
        }

        public InboxService Inbox { get; private set; }
    }
}
