/*
 * Mail messages that announce news manager lifecycle and news changes to subscribers such as the
 * inbox badge. Each is sent as an immediate notification, and its message id is generated from its
 * own type name.
 */
using Game.Mail;

namespace Game.Inbox
{
    public class NewsCollectionUpdated : MailMessage
    {
        /// <summary>
        /// Carries how many news records were added, modified and removed in one collection update.
        /// </summary>
        public NewsCollectionUpdated(int added, int modified, int removed) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(NewsCollectionUpdated).ToString()))
        {
            Added = added;
            Modified = modified;
            Removed = removed;
        }

        public int Added { get; private set; }
        public int Modified { get; private set; }
        public int Removed { get; private set; }
    }

    public class NewsManagerFinished : MailMessage
    {
        public NewsManagerFinished() : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(NewsManagerFinished).ToString()))
        {
        }
    }

    public class NewsManagerLaunched : MailMessage
    {
        public NewsManagerLaunched() : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(NewsManagerLaunched).ToString()))
        {
        }
    }

    public class NewsStatusChanged : MailMessage
    {
        public NewsStatusChanged(News news) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(NewsStatusChanged).ToString()))
        {
            News = news;
        }

        public News News { get; private set; }
    }
}
