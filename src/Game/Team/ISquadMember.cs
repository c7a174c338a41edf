/*
 * A squad member's squad id and whether it is in the local player's squad.
 */
namespace Game.Team
{
	public interface ISquadMember
	{
		string SquadId { get; set; }
		bool IsInMySquad { get; set; }
	}
}
