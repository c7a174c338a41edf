/*
 * Shows a message counter driven by HelpshiftStatusMailMessage mail. Awake subscribes to
 * MailMessenger and takes the starting count from MenuContext.HelpshiftService. OnDestroy
 * unsubscribes, so the messenger no longer holds a destroyed component. A positive count activates
 * the true group, and zero or less activates the false group.
 */
using Game.Core;
using Game.Mail;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.Extensions;
using UI.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Utils
{
    public class HelpshiftMessagesGameObjectSwitcher : GameObjectSwitcher, IMailSubscriber<HelpshiftStatusMailMessage>
    {
        [SerializeField]
        private Text _counterText;

        public void MailReceived(HelpshiftStatusMailMessage message)
        {
            // Only ReceivedAnswer and SessionEnded change the count; other statuses are ignored.
            switch (message.Status)
            {
                case HelpshiftStatusMailMessage.HelpshiftStatus.ReceivedAnswer:
                     int count;
                     // A payload that does not parse leaves count at 0, which switches to the
                     // false group.
                     int.TryParse(message.Data, out count);
                    SetMessagesCount(count);
                    break;
                case HelpshiftStatusMailMessage.HelpshiftStatus.SessionEnded:
                    SetMessagesCount(MenuContext.HelpshiftService.GetNotificationCount(false));
                    break;
            }
        }

        private void Awake()
        {
            MailMessenger.Subscribe<HelpshiftStatusMailMessage>(this);
            SetMessagesCount(MenuContext.HelpshiftService.GetNotificationCount(true));
        }

        private void OnDestroy()
        {
            MailMessenger.Unsubscribe<HelpshiftStatusMailMessage>(this);
        }

        private void SetMessagesCount(int count)
        {
            SwitchGameObjects(count > 0);
            // The text is written for every count, including 0.
            _counterText.TrySetText(count.ToString());
        }
    }
}
