/*
 * Manages news records on top of the scheduled-event base. It exposes visible news, an unread
 * count, the most urgent important item, and per-locale lists sorted and trimmed for display.
 * MarkNewsAsRead starts one request per news item and keeps it in _requests until its callback
 * removes it, so an id already pending is not sent again. Lifecycle, status and collection changes
 * are announced as mail messages. Launch must run before MarkNewsAsRead, because it creates the
 * request list.
 */
using System;
using System.Collections.Generic;
using Game.Localization;
using Game.Mail;
using Game.Requests;

namespace Game.Inbox
{
    public class NewsManager : ScheduledEventManager<News>
    {
        /// <summary>
        /// Display cap that GetNewsToShow applies before the unread filter.
        /// </summary>
        private const int MaxVisibleNewsCount = 9;

        public List<News> News => Objects.FindAll(n => n.Visible);
        
        public int UnreadNewsCount => News.FindAll(n => !n.Read).Count;

        public string ImportantNewsId
        {
            get
            {
                // Picks the unread item whose importance deadline has not passed and is the
                // earliest. It returns an empty string when there is none. For example, with
                // deadlines 500 and 300 both ahead, 300 wins.
                long? important = null;
                string result = string.Empty;

                foreach (var news in Objects)
                {
                    if (news.ImportantTo >= ServerTimeUtils.currentServerTime && !news.Read)
                    {
                        // Uses >=, so a later item with the same deadline does not replace an
                        // earlier one.
                        if (important != null && news.ImportantTo >= important)
                        {
                            continue;
                        }

                        // Locale and visibility are checked only after the deadline test. A hidden
                        // item with an earlier deadline therefore does not block a visible one.
                        if (news.IsVisibleForLoacale(Localization.Localization.Language) && news.Visible)
                        {
                            important = news.ImportantTo;
                            result = news.Id;
                        }
                    }
                }

                return result;
            }
        }

        private List<MarkMessagesAsRead> _requests;

        public void MarkNewsAsRead(News news)
        {
            if (news.Read)
            {
                return;
            }

            var id = news.Id;
            // A pending request already covers this id. Read is not yet set, so without this check
            // a duplicate request would be sent.
            var existRequestId = _requests.FindIndex(r => r.Ids.Contains(id));
            if (existRequestId != -1)
            {
                return;
            }
            
            List<string> ids = new List<string> { news.Id };
            // The completion callback takes the request out of the pending list, which lets the
            // same id be sent again later if needed.
            var request = new MarkMessagesAsRead(ids, sender => _requests.Remove(sender));
            _requests.Add(request);
            request.Start();
        }

        public List<News> GetNewsForLocale(string locale)
        {
            return News.FindAll(n => n.IsVisibleForLoacale(locale));
        }

        public List<News> GetNewsToShow(string locale)
        {
            return GetNewsToShow(locale, false);
        }
        
        public List<News> GetNewsToShow(string locale, bool unreadOnly)
        {
            List<News> result = GetNewsForLocale(locale);

            // Ascending priority, so lower values come first. The list is trimmed to nine before
            // unread filtering, so unread items ranked below nine are never returned.
            result.Sort((l, r) => l.Priority.CompareTo(r.Priority));

            if (result.Count > MaxVisibleNewsCount)
            {
                result.RemoveRange(MaxVisibleNewsCount, result.Count - MaxVisibleNewsCount);
            }

            if (unreadOnly)
            {
                result.RemoveAll(n => n.Read);
            }

            return result;
        }

        protected override bool IsTypeTracked(string type)
        {
            return type == "NEWS";
        }

        protected override void Launch()
        {
            base.Launch();
            _requests = new List<MarkMessagesAsRead>();
        }

        protected override void Finish()
        {
            // Pending requests are stopped before the list is dropped.
            _requests.ForEach(r => r.Stop());
            _requests = null;
            base.Finish();
        }

        protected override void OnScheduledEventStatusUpdated(News news)
        {
            MailMessenger.AddMessageToInbox(new NewsStatusChanged(news));
        }

        protected override void OnCollectionUpdated(int added, int modified, int removed)
        {
            base.OnCollectionUpdated(added, modified, removed);
            
            MailMessenger.AddMessageToInbox(new NewsCollectionUpdated(added, modified, removed));
        }

        protected override void OnLaunched()
        {
            base.OnLaunched();
            MailMessenger.AddMessageToInbox(new NewsManagerLaunched());
        }

        protected override void OnFinished()
        {
            base.OnFinished();
            MailMessenger.AddMessageToInbox(new NewsManagerFinished());
        }

        protected override News CreateWrapper(IInboxRecord record)
        {
            return new News();
        }
    }
}
