/*
 * Base wrapper for one inbox record. Id, CreatedAt and Read read through to that record, so they
 * throw until InboxRecord is set and always show its current state.
 */
namespace Game.Inbox
{
    public abstract class InboxObject
    {
        #region Fields
        private IInboxRecord _inboxRecord;
        #endregion

        #region Properties
        public string Id { get { return _inboxRecord.Id; } }
        public long CreatedAt { get { return InboxRecord.CreatedAt; } }
        public bool Read { get { return InboxRecord.Read; } }

        public IInboxRecord InboxRecord
        {
            get { return _inboxRecord; }
            set
            {
                // Reference comparison: assigning the same record again fires no change callback.
                if (_inboxRecord != value)
                {
                    _inboxRecord = value;
                    OnInboxRecordChanged();
                }
            }
        }
        #endregion

        #region Protected methods
        protected virtual void OnInboxRecordChanged()
        {
        }
        #endregion
    }
}
