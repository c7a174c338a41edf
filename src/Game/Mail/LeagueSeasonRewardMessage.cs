/*
 * Immediate notification whose id is made from its type name plus a shared counter.
 */
namespace Game.Mail
{
    using Game.Core;
    using Game.Logs;

    public class LeagueSeasonRewardMessage : MailMessage
    {
        public LeagueSeasonRewardMessage()
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId<LeagueSeasonRewardMessage>())
        {
        }
    }
}
