/*
 * Turns server offer notifications into balloon tooltip messages. Visible NEW_OFFERS notifications
 * become OfferBaloonTooltipData. Those whose trigger is in the initiated list are parked per
 * trigger until Initiate is called with that trigger, and the rest are shown at once. A tooltip is
 * posted only when the offer manager has a matching offer ready; otherwise it becomes the single
 * waiting tooltip, retried on the next OfferCollectionUpdated. Begin and End bracket the mail
 * subscriptions, and End drops all pending state.
 */
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using UnityEngine;

namespace Game.Offers
{
    public class OfferTooltipsService : Service, IMailSubscriber<TriggeredOfferMailMessage>, IMailSubscriber<OfferCollectionUpdated>
    {
        /// <summary>
        /// Only one tooltip can wait for offers, so a later tooltip that cannot be shown replaces
        /// an earlier one.
        /// </summary>
        private OfferBaloonTooltipData _waitingForOffersMessage;
        private readonly string[] _initiatedOfferTypes = new string[]{ "TRIGGER_LEVEL_UP" };
        /// <summary>
        /// Keyed by trigger, so a second notification with the same trigger overwrites the first if
        /// Initiate has not yet been called.
        /// </summary>
        private readonly Dictionary<string, OfferBaloonTooltipData> _initiatedMessages = new Dictionary<string, OfferBaloonTooltipData>(1);

        /// <summary>
        /// Set by OfferTooltipPresenter while its screen part is active; BaloonTooltip reads it and
        /// shows nothing while it is null.
        /// </summary>
        public Transform TargetTransform { get; private set; }

        public override void Begin()
        {
            MailMessenger.Subscribe<TriggeredOfferMailMessage>(this);
            MailMessenger.Subscribe<OfferCollectionUpdated>(this);
        }

        public override void End()
        {
            MailMessenger.Unsubscribe<TriggeredOfferMailMessage>(this);
            MailMessenger.Unsubscribe<OfferCollectionUpdated>(this);
            _waitingForOffersMessage = null;
            _initiatedMessages.Clear();
        }

        public void SetMountingPoint(Transform target)
        {
            TargetTransform = target;
        }

        public void ResetMountingPoint()
        {
            TargetTransform = null;
        }

        public void Initiate(string trigger)
        {
            // Unknown or already used triggers do nothing. The entry is removed after one attempt,
            // so if no offer is ready it survives only as the waiting tooltip.
            if (_initiatedMessages.ContainsKey(trigger))
            {
                TryShowMessage(_initiatedMessages[trigger]);
                _initiatedMessages.Remove(trigger);
            }
        }

        public void MailReceived(TriggeredOfferMailMessage message)
        {
            foreach (var notification in message.NotificationMessage)
            {
                if (notification.hidden)
                {
                    continue;
                }
                if (notification.type != "NEW_OFFERS")
                {
                    continue;
                }
                var trigger = notification.trigger;
                // The idle duration is the span validTo minus validFrom; for example, validFrom
                // 1000 and validTo 6000 give 5000.
                var offerPoint = new OfferBaloonTooltipData(notification.term, notification.validTo - notification.validFrom, notification.offerIds);
                if (_initiatedOfferTypes.Contains(trigger))
                {
                    _initiatedMessages[trigger] = offerPoint;
                }
                else
                {
                    TryShowMessage(offerPoint);
                }
            }
        }

        public void MailReceived(OfferCollectionUpdated message)
        {
            if (_waitingForOffersMessage != null)
            {
                // The tooltip is taken out of the slot first, and TryShowMessage puts it back if
                // no matching offer is ready yet.
                var waiting = _waitingForOffersMessage;
                _waitingForOffersMessage = null;
                TryShowMessage(waiting);
            }
        }

        private bool HasOfferToShow(Collection<string> offerIds)
        {
            // True when at least one offer whose Id is in offerIds reports IsReadyToShow; ids that
            // match no offer are ignored.
            return MenuContext.OfferManager.FindOffers(offer =>
                offerIds.Contains(offer.Id) && offer.IsReadyToShow()).Count > 0;
        }

        private void TryShowMessage(OfferBaloonTooltipData offerTooltip)
        {
            if (HasOfferToShow(offerTooltip.OffersId))
            {
                ShowMessage(offerTooltip);
            }
            else
            {
                _waitingForOffersMessage = offerTooltip;
            }
        }
        
        private void ShowMessage(OfferBaloonTooltipData offer)
        {
            // The tooltip is posted with its image shown and the data's click handler. Any waiting
            // tooltip is then dropped, including one left over from an earlier notification.
            MailMessenger.AddMessageToInbox(
                new BaloonTooltipMalMessage(offer.LocalizationKey,
                    offer.IdleDuration, true, offer.OnTransitionClick));
            _waitingForOffersMessage = null;
        }
    }
}
