namespace Game.Mail
{
    using System;

    /// <summary>
    /// Base for all mail; the storage type decides if a message is delivered at once or stored and
    /// deduplicated by id.
    /// </summary>
    public class MailMessage
    {
        protected MailMessage()
        {
            //this constructor is protected to stop instanciationg this class.
            //All mailmessages must have id and storage type, so pass them into other constructor.
        }

        public MailMessage(StorageType storage, string id)
        {
            MailType = storage;
            Id = id;
        }

        /// <summary>
        /// A message that needs no id of its own gets a fresh one from its type name.
        /// </summary>
        public MailMessage(StorageType storage)
        {
            MailType = storage;
            Id = GenMessageId(GetType().ToString());
        }

        public virtual void OnMarkedAsRead(Action onSuccess, Action onError)
        {
        }

        /// <summary>
        /// Returning true keeps a stored message from being delivered again by the delivery
        /// coroutine.
        /// </summary>
        public virtual bool IsProcessed()
        {
            return false;
        }

        public string Id { get; protected set; }
        public StorageType MailType { get; protected set; }

        /// <summary>
        /// Shared static counter; ids are unique only within one run.
        /// </summary>
        static int idToGen = 0;

        protected static string GenMessageId(string prefix)
        {
            return prefix + idToGen++;
        }

        /// <summary>
        /// Example: the third generated id with a type prefix ends in 2, after the type's full
        /// name.
        /// </summary>
        protected static string GenMessageId<T>()
        {
            return GenMessageId(typeof (T).ToString());
        }
        
        public enum StorageType
        {
            IMMEDIATE_NOTIFICATION,
            LONGTERM_NOTIFICATION,
        }
    }
}
