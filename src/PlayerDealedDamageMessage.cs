/*
 * Mail message carrying a DamageInfo, sent as an immediate notification with an id generated from
 * the class's type name.
 */
using Game.Mail;
using Game.Damage;

public class PlayerDealedDamageMessage : MailMessage
{
    public PlayerDealedDamageMessage(DamageInfo damageInfo)
        : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(PlayerDealedDamageMessage).ToString()))
    {
        DamageInfo = damageInfo;
    }

    public DamageInfo DamageInfo { get; private set; }
}
