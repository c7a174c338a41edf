/*
 * Mail messages about happenings. A festival message carries a happening id, and its updated
 * variant also records whether the happening was invalidated, began or ended. A separate message
 * carries a rare drop winner.
 */
using System;
using BattleMechs.Client.Message;

namespace Game.Mail {
    public class FestivalMailMessage : MailMessage {
        public string HappeningId { get; private set; }

        /// <summary>
        /// The typeof here is fixed, so FestivalUpdatedMailMessage instances get the same generated
        /// id as plain festival messages.
        /// </summary>
        public FestivalMailMessage(string happeningId) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(FestivalMailMessage).ToString()))
        {
            this.HappeningId = happeningId;
        }
    }

    public class FestivalUpdatedMailMessage : FestivalMailMessage {
        public enum Type {
            Invalidated,
            Begin,
            End
        }

        public Type EventType { get; private set; }

        public FestivalUpdatedMailMessage(string happeningId, Type type) : base(happeningId) {
            this.EventType = type;
        }
    }

    /// <summary>
    /// It declares no constructor, so it is built through MailMessage's parameterless constructor
    /// and has no payload.
    /// </summary>
    public class HappeningsUpdatedMessage : MailMessage { }

    public class FestivalRareWinnerUpdatedMailMessage: MailMessage {
        public DropItem WinnerInfo { get; private set; }

        public FestivalRareWinnerUpdatedMailMessage(DropItem item): base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(FestivalRareWinnerUpdatedMailMessage).ToString())) {
            this.WinnerInfo = item;
        }
    }
}
