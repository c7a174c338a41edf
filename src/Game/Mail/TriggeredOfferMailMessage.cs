/*
 * Carries a batch of server notifications as one mail message; OfferTooltipsService reads the list
 * and turns its NEW_OFFERS entries into offer tooltips.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;

namespace Game.Mail
{
    public class TriggeredOfferMailMessage : MailMessage
    {
        public TriggeredOfferMailMessage(List<NotificationMessage> notifications)
        {
            NotificationMessage = notifications;
        }
        
        public List<NotificationMessage> NotificationMessage { get; private set; }
    }
}
