/*
 * Clan membership change: got a clan or left a clan.
 */
namespace Game.Mail
{
    public enum MyClanState
    {
        GotClan,
        LeftClan
    }
}
