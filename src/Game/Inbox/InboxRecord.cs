/*
 * Shared base for inbox records. It holds the fields read by history and listeners, lets
 * subclasses set them in their constructors, and converts a record to its file form R for saving.
 */
using System;

namespace Game.Inbox
{
    public abstract class InboxRecord<R> : IInboxRecord
        where R : InboxFileRecord
    {
        #region IInboxRecord implementation
        public string Id { get; protected set; }
        public string Type { get; protected set; }
        public long CreatedAt { get; protected set; }
        public long? AvailableTo { get; protected set; }
        public long? ImportantTo { get; protected set; }
        public bool Read { get; protected set; }
        public object Notification { get; protected set; }

        public T GetNotification<T>()
        {
            // Plain cast: throws InvalidCastException when T doesn't match what was deserialized,
            // and a null Notification gives null for reference types.
            return (T)(Notification);
        }

        public void MarkAsRead()
        {
            Read = true;
        }

        InboxFileRecord IInboxRecord.ToFileRecord()
        {
            return ToFileRecord();
        }
        #endregion

        #region Abstract methods
        public abstract R ToFileRecord();
        #endregion

        #region Protected methods
        protected static long GetTimeStamp(DateTime dateTime)
        {
            return ServerTimeUtils.GetTimestamp(dateTime);
        }

        protected static long? GetTimeStamp(DateTime? dateTime)
        {
            // A null date stays null instead of becoming a timestamp.
            return dateTime.HasValue ? GetTimeStamp(dateTime.Value) : (long?)null;
        }
        #endregion
    }
}
