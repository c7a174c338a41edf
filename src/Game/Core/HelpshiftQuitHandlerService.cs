/*
 * Forwards the app quit mail message to the Helpshift SDK, subscribing in Begin and unsubscribing
 * in End.
 */
using UnityEngine;
using Game.Mail;

namespace Game.Core
{
    public class HelpshiftQuitHandlerService : Service, IMailSubscriber<AppQuitMessage>
    {
        public override void Begin()
        {
            MailMessenger.Subscribe<AppQuitMessage>(this);
        }

        public override void End()
        {
            MailMessenger.Unsubscribe<AppQuitMessage>(this);
        }

        #region Subscribers

        public void MailReceived(AppQuitMessage message)
        {
            // The quit notice is skipped when no SDK instance is available.
            if (Helpshift.HelpshiftSdk.getInstance() != null)
            {
                Helpshift.HelpshiftSdk.getInstance().onApplicationQuit();
            }
        }

        #endregion
    }
}
