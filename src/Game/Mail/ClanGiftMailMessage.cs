/*
 * Wraps a clan gift inbox message, copying known key/value parameters into typed properties. Each
 * lookup is independent, so a missing key leaves only its own property at the default.
 */
using System;
using BattleMechs.Client.Message;

namespace Game.Mail
{
    public class ClanGiftMailMessage : InboxMailMessage
    {
        public ClanGiftMailMessage(InboxMessage msg)
            : base(msg)
        {
            var senderId = msg.parameters.Find(x => x.key == "SENDER_ID");
            if (senderId != null)
                SenderId = senderId.value;

            var senderName = msg.parameters.Find(x => x.key == "SENDER_NAME");
            if (senderName != null)
                SenderName = senderName.value;

            var senderLevel = msg.parameters.Find(x => x.key == "SENDER_LEVEL");
            // Convert.ToInt32 turns a null value into 0.
            if (senderLevel != null)
                SenderLevel = Convert.ToInt32(senderLevel.value);

            var gitType = msg.parameters.Find(x => x.key == "TYPE");
            if (gitType != null)
            {
                Type = gitType.value;
            }

            var count = msg.parameters.Find(x => x.key == "COUNT");
            if (count != null)
            {
                var cntParsed = 0;
                // A COUNT that does not parse as an integer leaves Count at 0.
                if (Int32.TryParse(count.value, out cntParsed))
                {
                    Count = cntParsed;
                }
            }

            var festivalType = msg.parameters.Find(x => x.key == "ACTIVE_FESTIVAL");
            if (festivalType != null)
            {
                FestivalType = festivalType.value;
            }
        }

        /// <summary>
        /// This constructor sets none of the gift properties; they stay at their defaults.
        /// </summary>
        public ClanGiftMailMessage(StorageType storageType, string id) : base(storageType, id)
        {

        }

        public string SenderId { get; private set; }
        public string SenderName { get; private set; }
        public int SenderLevel { get; private set; }
        public string Type { get; private set; }
        public int Count { get; private set; }
        public string FestivalType { get; private set; }
    }
}
