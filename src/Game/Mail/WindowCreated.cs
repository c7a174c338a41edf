/*
 * Immediate-notification mail with a null id that carries the newly created window.
 */
using GameUI;

namespace Game.Mail
{
    public class WindowCreated : MailMessage
    {
        public WindowCreated(Window wnd)
        {
            CreatedWindow = wnd;
            MailType = StorageType.IMMEDIATE_NOTIFICATION;
            Id = null;
        }

        public Window CreatedWindow { get; private set; }
    }
}
