/*
 * Mail message telling subscribers that an item of the given upgrade type was sold, queued for
 * immediate notification.
 */
using BattleMechs.Client.Message;

namespace Game.Mail
{
    public class ItemSoldMessage : MailMessage
    {
        public UpgradeType type;

        public ItemSoldMessage(UpgradeType t) : base(StorageType.IMMEDIATE_NOTIFICATION,
            MailMessage.GenMessageId(typeof(ItemSoldMessage).ToString()))
        {
            this.type = t;
        }
    }
}
