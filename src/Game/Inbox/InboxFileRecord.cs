using BattleMechs.Client.Api.V1;

namespace Game.Inbox
{
    /// <summary>
    /// The cached form of one inbox record. The field names are the JSON keys of the cache file.
    /// </summary>
    public abstract class InboxFileRecord
    {
        public string Id;
        public long CreatedAt;
        public long? AvailableTo;
        public bool Read;
    }

    /// <summary>
    /// A version 1 record: the server's notification type and its raw payload bytes.
    /// </summary>
    public class InboxFileRecordV1 : InboxFileRecord
    {
        public NotificationType Type;
        public byte[] Data;
    }

    /// <summary>
    /// A version 2 record: the type string and the raw JSON payload.
    /// </summary>
    public class InboxFileRecordV2 : InboxFileRecord
    {
        public string Type;
        public string Data;
    }
}
