using System;
using BattleMechs.Client.Message;

namespace Game.Mail
{
    /// <summary>
    /// A profile-server "NOTIFICATION" inbox message: a title and a text (localization keys) to
    /// show to the player once.
    /// </summary>
    public class NotificationMailMessage : InboxMailMessage
    {
        private const string _titleTag = "title";
        private const string _textTag = "text";

        public string Title { get; private set; }
        public string Text { get; private set; }

        public NotificationMailMessage(InboxMessage msg) : base(msg)
        {
            if (msg.parameters == null)
                return;
            var title = msg.parameters.Find(x => string.Compare(x.key, _titleTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (title != null)
                Title = title.value;
            var text = msg.parameters.Find(x => string.Compare(x.key, _textTag, StringComparison.OrdinalIgnoreCase) == 0);
            if (text != null)
                Text = text.value;
        }
    }
}
