using Newtonsoft.Json;

namespace Game.Inbox.Notifications
{
    /// <summary>
    /// Base of the inbox payloads. A payload arrives either as JSON (version 2, read by the JSON
    /// reader into the public members) or already decoded by the notification extractor into a
    /// key/value map (version 1), which is copied into the same members by name.
    /// </summary>
    public abstract class Notification
    {
        protected Notification()
        {
        }

        protected Notification(object decoded)
        {
            if (decoded == null)
                return;
            JsonConvert.PopulateObject(JsonConvert.SerializeObject(decoded), this);
        }
    }

    public class News : Notification
    {
        public string Picture;
        public int Priority;
        public string TemplateType;
        public string ButtonHref;
        public string ButtonText;
        public string Title;
        public string Subtitle;
        public long ShowAt;
        public long HideAt;
        public long ImportantTo;
        public int MinLevel;
        public int MaxLevel;
        public System.Collections.Generic.List<string> Locales;

        public News()
        {
        }

        public News(object decoded) : base(decoded)
        {
        }
    }

    /// <summary>
    /// Marks earlier messages as read.
    /// </summary>
    public class Readed : Notification
    {
        public string[] MessagesIds = new string[0];

        public Readed()
        {
        }

        public Readed(object decoded) : base(decoded)
        {
        }
    }

    /// <summary>
    /// Removes earlier messages.
    /// </summary>
    public class Removed : Notification
    {
        public string[] MessagesIds = new string[0];

        public Removed()
        {
        }

        public Removed(object decoded) : base(decoded)
        {
        }
    }

    public class ClientReset : Notification
    {
        public ClientReset()
        {
        }

        public ClientReset(object decoded) : base(decoded)
        {
        }
    }
}
