/*
 * Base for inbox events that have a show and hide window in server time. UpdateStatus turns a
 * given time into NOT_STARTED, ACTIVE or CLOSED, and raises OnStatusUpdated only when the status
 * actually changes.
 */
namespace Game.Inbox
{
    public abstract class ScheduledEvent : InboxObject
    {
        private ScheduledEventStatus _status;

        public event System.Action<ScheduledEvent> OnStatusUpdated;

        public ScheduledEventStatus Status { get { return _status; } }
        public abstract long ShowAt { get; }
        public abstract long HideAt { get; }
        public abstract long ImportantTo { get; }
        public abstract int MinLevel { get; }
        public abstract int MaxLevel { get; }

        public void UpdateStatus(long serverTime)
        {
            ScheduledEventStatus newsStatus = ComputeNewsStatus(serverTime, ShowAt, HideAt);
            if (_status != newsStatus)
            {
                _status = newsStatus;

                Scripts.Utils.Extensions.SafeInvoke(OnStatusUpdated, this);
            }
        }

        /// <summary>
        /// Both bounds count as ACTIVE. With showAt 1000 and hideAt 2000, time 999 gives
        /// NOT_STARTED, 1000 and 2000 give ACTIVE, and 2001 gives CLOSED.
        /// </summary>
        private static ScheduledEventStatus ComputeNewsStatus(long serverTime, long showAt, long hideAt)
        {
            if (serverTime < showAt)
            {
                return ScheduledEventStatus.NOT_STARTED;
            }

            if (serverTime > hideAt)
            {
                return ScheduledEventStatus.CLOSED;
            }

            return ScheduledEventStatus.ACTIVE;
        }
    }
}
