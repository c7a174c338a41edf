/*
 * Presents one scheduled news item. Every display field and the scheduling window are read from
 * the typed notification of the underlying inbox record, fetched afresh on each property access.
 * Visible combines the active status with a player level range check.
 */
using System;
using Game.Inbox.Notifications;

namespace Game.Inbox
{
    public class News : ScheduledEvent
    {
        public string Picture => Notification.Picture;        
        public int Priority => Notification.Priority;
        public string Template => Notification.TemplateType;
        public string Url => Notification.ButtonHref;
        public string ButtonText => Notification.ButtonText;
        public string Title => Notification.Title;
        public string Subtitle => Notification.Subtitle;        
        public bool Visible => Status == ScheduledEventStatus.ACTIVE && IsAvailableForLevel;

        public override long ShowAt => Notification.ShowAt;
        public override long HideAt => Notification.HideAt;
        public override long ImportantTo => Notification.ImportantTo;
        public override int MinLevel => Notification.MinLevel;
        public override int MaxLevel => Notification.MaxLevel;

        private bool IsAvailableForLevel
        {
            // Both limits at or below 0 mean no level restriction; otherwise the range is
            // inclusive, e.g. MinLevel 3 and MaxLevel 10 show the news at level 10 but not at
            // level 11.
            get
            {
                return MinLevel <= 0 && MaxLevel <= 0
                    || (Player.level >= MinLevel && Player.level <= MaxLevel);
            }
        }

        /// <summary>
        /// A notification without a locale list is treated as visible for no locale.
        /// </summary>
        public bool IsVisibleForLoacale(string locale)
        {
            return Notification.Locales != null && Notification.Locales.Contains(locale);
        }

        private Game.Inbox.Notifications.News Notification => InboxRecord.GetNotification<Game.Inbox.Notifications.News>();
    }
}
