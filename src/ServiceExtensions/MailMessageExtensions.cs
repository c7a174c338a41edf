/*
 * Reports whether a triggered-offer message has a notification entry whose type equals the given
 * string exactly; an empty list gives false.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Mail;
using UnityEngine;
using BattleMechs.Client.Api.V1.Server;

namespace ServiceExtensions {
    public static class MailMessageExtensions {
        public static bool HasTriggerOffer(this TriggeredOfferMailMessage message, string type) {
            foreach (var triggerMessage in message.NotificationMessage) {
                if (triggerMessage.type == type)
                    return true;
            }

            return false;
        }
    }
}
