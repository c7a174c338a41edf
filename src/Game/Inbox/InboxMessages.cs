/*
 * Declares the inbox service's notifications: the service launching and finishing, and a fetch
 * launching, being canceled and finishing. Every one is an immediate notification that carries the
 * InboxService that posted it. FetchFinished also carries the fetch status and the resulting diff.
 */
using Game.Mail;

namespace Game.Inbox
{
    public class InboxServiceLaunched : InboxMailMessage
    {
        /// <summary>
        /// The id is built from the class's type name alone, so every instance of one class gives
        /// GenMessageId the same input.
        /// </summary>
        public InboxServiceLaunched(InboxService inbox)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(InboxServiceLaunched).ToString()), inbox)
        {
        }
    }

    public class InboxServiceFinished : InboxMailMessage
    {
        public InboxServiceFinished(InboxService inbox)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(InboxServiceFinished).ToString()), inbox)
        {
        }
    }

    public class FetchLaunched : InboxMailMessage
    {
        public FetchLaunched(InboxService inbox)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(FetchLaunched).ToString()), inbox)
        {
        }
    }

    public class FetchCanceled : InboxMailMessage
    {
        public FetchCanceled(InboxService inbox)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(FetchCanceled).ToString()), inbox)
        {
        }
    }

    /// <summary>
    /// Diff is null when the fetch failed.
    /// </summary>
    public class FetchFinished : InboxMailMessage
    {
        public FetchFinished(InboxService inbox, FetchStatus status, Diff diff)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(FetchFinished).ToString()), inbox)
        {
            // Status and Diff are fixed at construction; their setters are private.
            Status = status;
            Diff = diff;
        }

        public FetchStatus Status { get; private set; }
        public Diff Diff { get; private set; }
    }
}
