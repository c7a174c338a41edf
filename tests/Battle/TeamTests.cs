/*
 * Checks TeamManager and Team. The manager hands out teams 0 and 1, each linked to the other
 * through next, and ClearTeams replaces them with fresh ones. A team keeps a member list, writes
 * each member's index into it, and raises added and removed events. Member stores the team and
 * index it is given and raises TeamChangedEvent from SetTeam, which the last test uses to see a
 * move between teams.
 */
using System;
using System.Collections.Generic;
using Game.Damage;
using Game.Team;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    [Collection("Engine")]
    public class TeamTests
    {
        // A member as a mech is one for its team: it keeps the team and index the team gives it.
        private class Member : ITeamMember
        {
            public Team Team { get; private set; }
            public int Index { get; set; }
            /// <summary>
            /// The team is stored before the event fires, so handlers already see the new value;
            /// with no handlers the null-conditional call does nothing.
            /// </summary>
            public void SetTeam(Team team) { Team = team; TeamChangedEvent?.Invoke(team, this); }
            public event Action<Team, ITeamMember> TeamChangedEvent;
        }

        [Fact]
        public void TwoTeamsFormARingAndAMatchStartsWithFreshTeams()
        {
            EngineLoop.Reset();
            // Teams live in static state, so every test clears them first.
            TeamManager.ClearTeams();
            Team first = TeamManager.GetTeamWithIndex(0);
            Team second = TeamManager.GetTeamWithIndex(1);

            Assert.Equal(0, first.index);
            Assert.Equal(1, second.index);
            Assert.Same(second, first.next);
            Assert.Same(first, second.next);
            // Only indices 0 and 1 exist; any other index gives null.
            Assert.Null(TeamManager.GetTeamWithIndex(2));

            first.Add(new Member());
            TeamManager.ClearTeams();
            Assert.NotSame(first, TeamManager.GetTeamWithIndex(0));
            Assert.Empty(TeamManager.GetTeamWithIndex(0).Members);
        }

        [Fact]
        public void RemovingAMemberMovesTheLastIntoItsPlaceAndReportsTheOldIndex()
        {
            EngineLoop.Reset();
            TeamManager.ClearTeams();
            Team team = TeamManager.GetTeamWithIndex(0);
            var added = new List<ITeamMember>();
            var removed = new List<(ITeamMember member, int index, DamageInfo info)>();
            team.memberAddedEvent += (m, t) => added.Add(m);
            team.memberRemovedEvent += (m, i, t, info) => removed.Add((m, i, info));

            var a = new Member();
            var b = new Member();
            var c = new Member();
            team.Add(a);
            team.Add(b);
            team.Add(c);
            // Adding b a second time is ignored: no event is raised and its index stays 1.
            team.Add(b);

            Assert.Equal(new ITeamMember[] { a, b, c }, added);
            Assert.Same(team, b.Team);
            Assert.Equal(new[] { 0, 1, 2 }, new[] { a.Index, b.Index, c.Index });

            // a sits at index 0. The last member, c, moves into that slot and takes index 0,
            // leaving the order c, b. The event reports a's old index and a null DamageInfo, since
            // none was passed.
            team.Remove(a);

            Assert.Single(removed);
            Assert.Same(a, removed[0].member);
            Assert.Equal(0, removed[0].index);
            Assert.Null(removed[0].info);
            Assert.Equal(new ITeamMember[] { c, b }, team.Members);
            Assert.Equal(0, c.Index);

            // Removing a member that is not there reports nothing.
            team.Remove(a);
            Assert.Single(removed);
        }

        [Fact]
        public void AddingToTheOtherTeamTakesTheMemberOutOfItsOldTeam()
        {
            EngineLoop.Reset();
            TeamManager.ClearTeams();
            Team first = TeamManager.GetTeamWithIndex(0);
            Team second = first.next;
            var member = new Member();
            Team changedTo = null;
            member.TeamChangedEvent += (t, m) => changedTo = t;

            first.Add(member);
            // Adding to the second team takes the member out of the first and calls SetTeam with
            // the new team.
            second.Add(member);

            Assert.Empty(first.Members);
            Assert.Single(second.Members);
            Assert.Same(second, member.Team);
            Assert.Same(second, changedTo);
        }
    }
}
