/*
 * Team member: its team, an index, team assignment, and a team-changed event.
 */
using System;

namespace Game.Team
{
    public interface ITeamMember
    {
        Team Team { get; }

        int Index { get; set; }

        void SetTeam(Team team);

        event Action<Team, ITeamMember> TeamChangedEvent;
    }
}
