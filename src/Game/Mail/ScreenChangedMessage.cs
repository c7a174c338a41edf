/*
 * Two immediate notifications that carry the screen being switched to: one for the change itself
 * and one for the start of that screen's fade-in.
 */
using GameUI;

namespace Game.Mail
{
    public class ScreenChangedMessage : MailMessage
    {
        public ScreenChangedMessage(UIScreen newScreen) : base(StorageType.IMMEDIATE_NOTIFICATION, null)
        {
            NewScreen = newScreen;
        }

        public UIScreen NewScreen { get; private set; }
    }

    public class ScreenFadeInStartedMessage : MailMessage
    {
        public ScreenFadeInStartedMessage(UIScreen newScreen) : base(StorageType.IMMEDIATE_NOTIFICATION, null)
        {
            NewScreen = newScreen;
        }

        public UIScreen NewScreen { get; private set; }
    }
}
