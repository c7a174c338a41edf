/*
 * Record built from a V1 channel envelope or from its saved file form. It keeps the raw enum type
 * and bytes so ToFileRecord can write them back unchanged. The typed notification is rebuilt from
 * those bytes each time a record is constructed.
 */
using System;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Communication;
using Game.Core;

namespace Game.Inbox
{
    public class InboxRecordV1 : InboxRecord<InboxFileRecordV1>
    {
        #region Fileds
        private readonly NotificationType _type;
        private readonly byte[] _data;
        #endregion

        #region Constructors
        /// <summary>
        /// Messages fresh from the server start unread; the file constructor restores the saved
        /// flag.
        /// </summary>
        public InboxRecordV1(ChannelMessageEnvelop envelop)
            : this(envelop.Id, envelop.Type, GetTimeStamp(envelop.CreatedAt), GetTimeStamp(envelop.AvailableTo),
                   envelop.Data, false)
        {
        }

        public InboxRecordV1(InboxFileRecordV1 record)
            : this(record.Id, record.Type, record.CreatedAt, record.AvailableTo,
                   record.Data, record.Read)
        {
        }

        private InboxRecordV1(string id, NotificationType type, long createdAt, long? availableTo, byte[] data, bool read)
        {
            _type = type;
            _data = data;

            // The bytes are first decoded by the MenuContext notification extractor and then
            // turned into a typed notification for the enum type.
            object data_decoded = MenuContext.NotificationExtractor.ExtractNotification(_type, _data);

            Id = id;
            Type = InboxNotificationType.ToString(_type);
            CreatedAt = createdAt;
            AvailableTo = availableTo;
            Notification = InboxNotification.Deserialize(data_decoded, type);
            Read = read;
        }
        #endregion

        #region Public methods
        public override InboxFileRecordV1 ToFileRecord()
        {
            return new InboxFileRecordV1()
            {
                Id = Id,
                Type = _type,
                CreatedAt = CreatedAt,
                AvailableTo = AvailableTo,
                Data = _data,
                Read = Read
            };
        }
        #endregion
    }
}
