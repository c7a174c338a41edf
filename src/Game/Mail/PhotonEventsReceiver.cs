/*
 * Turns raw Photon events, delivered through the mail system as HangarPhotonEventReceived, into
 * game notifications. The service subscribes in LaunchService and unsubscribes in FinishService,
 * so events arrive only while it runs. Only events with code CustomEventCode are handled, and the
 * presence of the ChannelMessageEnvelopKey parameter selects the format. Envelope events are
 * deserialized with _serializer into a ChannelMessageEnvelop and re-posted as PhotonEventReceived
 * mail. Other events are read through TypeKey and DataKey and passed to the notification extractor
 * and dispatcher.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Communication;
using ExitGames.Client.Photon;
using Game.Core;

namespace Game.Mail {
    public class PhotonEventsReceiver : PlayerDependentService, IMailSubscriber<HangarPhotonEventReceived> {

        private const byte CustomEventCode = 198;
        private const byte DataKey = 245;
        private const byte TypeKey = 254;
        private const byte ChannelMessageEnvelopKey = 255;

        private readonly ProtoSerializer _serializer = new ProtoSerializer();

        public void MailReceived(HangarPhotonEventReceived message) {
            onPhotonEventReceived(message.EventData);
        }

        protected override void LaunchService() {
            MailMessenger.Subscribe(this);
        }

        protected override void FinishService() {
            MailMessenger.Unsubscribe(this);
        }

        private void onPhotonEventReceived(EventData eventData) {
            byte eventCode = eventData.Code;

            // Every code other than CustomEventCode falls to default and is dropped silently.
            switch (eventCode) {
            case CustomEventCode:
                // An event that carries the envelope key uses the new format, and one without it
                // is read as the older typed-payload format.
                if (eventData.Parameters.ContainsKey(ChannelMessageEnvelopKey)) {
                    OnNewPhotonEventReceived(eventData);
                } else {
                    OnOldPhotonEventReceived(eventData);
                }
                break;
            default:
                break;
            }
        }

        private void OnOldPhotonEventReceived(EventData eventData) {
            var receivedParams = eventData.Parameters;
            // The raw TypeKey value is converted to NotificationType with Enum.ToObject, so it
            // must be a value of that enum's underlying type.
            NotificationType type = (NotificationType)Enum.ToObject(typeof(NotificationType), eventData.Parameters[TypeKey]);

            // Garage-message updates are not extracted. They only post a MessageAddedToInbox mail
            // and return before DataKey is read.
            if (type == NotificationType.PLAYER_GARAGE_MESSAGE_UPDATED) {
                MailMessenger.AddMessageToInbox(new MessageAddedToInbox());
                return;
            }
            
            // The 'as' cast yields null when the DataKey value is not a byte array, and that null
            // is handed on to the extractor.
            byte[] data = receivedParams[DataKey] as byte[];
            object notification = MenuContext.NotificationExtractor.ExtractNotification(type, data);
            MenuContext.NotificationsDispatcher.Dispatch(type, notification);
        }

        private void OnNewPhotonEventReceived(EventData eventData) {
            byte[] data = eventData.Parameters[ChannelMessageEnvelopKey] as byte[];
                
            ChannelMessageEnvelop charChannelNotification = (ChannelMessageEnvelop)NotificationExtractor.Deserialize(_serializer
                , typeof(ChannelMessageEnvelop), data);
            MailMessenger.AddMessageToInbox(new PhotonEventReceived(charChannelNotification));
        }
    }
}
