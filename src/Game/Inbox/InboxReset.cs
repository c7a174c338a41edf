/*
 * Immediate mail message telling listeners the inbox was reset; its id is built from the class
 * name.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;

namespace Game.Inbox
{
    public class InboxReset : InboxMailMessage
    {
        public InboxReset(InboxService inbox)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(InboxReset).ToString()), inbox)
        {
        }
    }
}
