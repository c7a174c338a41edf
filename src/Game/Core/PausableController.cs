/*
 * Base service that subscribes to application pause, quit and focus mail on Begin and unsubscribes
 * on End. Subclasses override the empty MailReceived handlers for the messages they care about.
 */
using System;

namespace Game.Core {
    public abstract class PausableController : Service, Game.Mail.IMailSubscriber<AppPauseMessage>, Game.Mail.IMailSubscriber<AppQuitMessage>, Game.Mail.IMailSubscriber<AppFocusMessage> {
        protected PausableController() { }

        public override void Begin() {
            Game.Mail.MailMessenger.Subscribe<AppPauseMessage>(this);
            Game.Mail.MailMessenger.Subscribe<AppQuitMessage>(this);
            Game.Mail.MailMessenger.Subscribe<AppFocusMessage>(this);
        }

        public override void End() {
            Game.Mail.MailMessenger.Unsubscribe<AppPauseMessage>(this);
            Game.Mail.MailMessenger.Unsubscribe<AppQuitMessage>(this);
            Game.Mail.MailMessenger.Unsubscribe<AppFocusMessage>(this);
        }

        public virtual void MailReceived(AppPauseMessage message) { }
        public virtual void MailReceived(AppQuitMessage message) { }
        public virtual void MailReceived(AppFocusMessage message) { }
    }
}
