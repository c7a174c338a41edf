/*
 * Squad event hooks: add to or remove from the active friends list, and subscribe or unsubscribe
 * squad events.
 */
namespace Game.Team
{
	public interface ISquadMember
	{
		void ActiveFriendsListAdd(ISquad squad);
		void ActiveFriendsListRemove();
		void OnSquadEventsSubscribe(ISquad squad);
		void OnSquadEventsUnsubscribe();
	}
}
