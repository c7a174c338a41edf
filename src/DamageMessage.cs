/*
 * Mail message carrying a DamageController, a DamageInfo and an energy-system flag. It is sent
 * with the immediate-notification storage type and an id generated from this class's type name.
 */
using Game.Damage;
using Game.Mail;

public class DamageMessage : MailMessage
{
    public DamageController damageController { get; private set; }
    public DamageInfo damageInfo { get; private set; }
    public bool isEnergySystem { get; private set; }

    /// <summary>
    /// isEnergySystem defaults to false, so ordinary damage callers can leave it out.
    /// </summary>
    public DamageMessage(DamageController damageController, DamageInfo damageInfo, bool isEnergySystem = false) 
        : base(MailMessage.StorageType.IMMEDIATE_NOTIFICATION, MailMessage.GenMessageId(typeof(DamageMessage).ToString())) 
    {
        this.damageController = damageController;
        this.damageInfo = damageInfo;
        this.isEnergySystem = isEnergySystem;
    }
}
