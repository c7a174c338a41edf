/*
 * Mail messages posted by MasterServerManager when its Launched state turns on or off. Each uses
 * immediate-notification storage and an id generated from its type name.
 */
using Game.Mail;

namespace Game.Core
{
    public class MasterServerManagerLaunched : MailMessage
    {
        public MasterServerManagerLaunched() :
            base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(MasterServerManagerLaunched).ToString()))
        {
        }
    }

    public class MasterServerManagerFinished : MailMessage
    {
        public MasterServerManagerFinished() :
            base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(MasterServerManagerFinished).ToString()))
        {
        }
    }
}
