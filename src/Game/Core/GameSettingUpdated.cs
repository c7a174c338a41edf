/*
 * Mail message carrying a settings instance of type C, queued for immediate notification under a
 * message id generated for each closed GameSettingUpdated<C> type.
 */
namespace Game.Core
{
    using Game.Mail;

    public sealed class GameSettingUpdated<C>: MailMessage
        where C: GameSettings
    {
        #region Public members

        public C Settings { get; private set; }

        #endregion

        #region Setup

        public GameSettingUpdated(C settings): base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId<GameSettingUpdated<C>>())
        {
            Settings = settings;
        }

        #endregion

    }
}
