/*
 * Match contract whose team assignment can be both read and written.
 */
using Game.Team;

namespace Game.Match
{
	public interface ITeamMatch
	{
		Team.Team team { get; set; }
	}
}
