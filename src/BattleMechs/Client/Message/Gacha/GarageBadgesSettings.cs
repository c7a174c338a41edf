/*
 * Wraps a Collection of GarageBadgeMessage entries in one message.
 */
namespace BattleMechs.Client.Message.Gacha
{
    public class GarageBadgesSettings
    {
        public Collection<GarageBadgeMessage> GarageBadgeMessages;
    }
}
