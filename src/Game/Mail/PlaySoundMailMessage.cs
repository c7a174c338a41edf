/*
 * Mail message that carries the BattleSoundType to play, sent with immediate-notification storage
 * and an id generated from its type name.
 */
namespace Game.Mail
{
    public class PlaySoundMailMessage : MailMessage
    {
        public PlaySoundMailMessage(BattleSoundType soundType)
               : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(PlaySoundMailMessage).ToString()))
        {
            SoundType = soundType;
        }

        public BattleSoundType SoundType { get; private set; }
    }
}
