/*
 * A mail message carrying new QualityProperties, sent with the IMMEDIATE_NOTIFICATION storage
 * type.
 */
using Game.Mail;

namespace Game.LOD
{
    public class QualityChangedMail : MailMessage
    {
        public QualityProperties props { get; protected set; }

        public QualityChangedMail(QualityProperties properties)
            : base(StorageType.IMMEDIATE_NOTIFICATION, null)
        {
            props = properties;
        }
    }
}
