/*
 * Wraps a Collection of Friend entries in one message.
 */
namespace BattleMechs.Client.Message
{
    public class FriendList
    {
        public Collection<Friend> friends;
    }
}
