/*
 * Immediate notification carrying the master preset that QualityManager has just finished
 * applying.
 */
using Game.Mail;

namespace Game.LOD
{
    public class QualitySettingsUpdatedMessage : MailMessage
    {
        public QualitySettingsUpdatedMessage(MasterQuality quality) : base(StorageType.IMMEDIATE_NOTIFICATION, null)
        {
            Quality = quality;
        }
        
        public MasterQuality Quality { get; private set; }
    }
}
