/*
 * Record built from a V2 inbox message or from its saved file form. The payload is a JSON string,
 * stored as received and parsed into a typed notification in the constructor.
 */
using System;
using BattleMechs.Client.Api.V1.Inbox;

namespace Game.Inbox
{
    public class InboxRecordV2 : InboxRecord<InboxFileRecordV2>
    {
        #region Fileds
        private readonly string _data;
        #endregion

        #region Constructors
        /// <summary>
        /// New server messages start unread; loading from a file keeps the saved Read flag.
        /// </summary>
        public InboxRecordV2(InboxMessage message)
            : this(message.Id, message.Type, GetTimeStamp(message.CreatedAt), GetTimeStamp(message.AvailbaleTo),
                   message.Data, false)
        {
        }

        public InboxRecordV2(InboxFileRecordV2 record)
            : this(record.Id, record.Type, record.CreatedAt, record.AvailableTo,
                   record.Data, record.Read)
        {
        }

        private InboxRecordV2(string id, string type, long createdAt, long? availableTo, string data, bool read)
        {
            // ToFileRecord saves the raw string, not the parsed notification, so a reload parses
            // it again.
            _data = data;

            Id = id;
            // V2 types are already strings and are used as is, where V1 maps an enum.
            Type = type;
            CreatedAt = createdAt;
            AvailableTo = availableTo;
            Notification = InboxNotification.Deserialize(data, type);
            Read = read;
        }
        #endregion

        #region Public methods
        public override InboxFileRecordV2 ToFileRecord()
        {
            return new InboxFileRecordV2()
            {
                Id = Id,
                Type = Type,
                CreatedAt = CreatedAt,
                AvailableTo = AvailableTo,
                Data = _data,
                Read = Read
            };
        }
        #endregion
    }
}
