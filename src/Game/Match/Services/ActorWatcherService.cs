/*
 * Relays the member-added and member-removed events of teams 0 and 1 as ActorAdded and
 * ActorRemoved, with the member cast to Actor. Begin attaches the team handlers after base.Begin,
 * so nothing is relayed before Begin runs. End detaches them before base.End, so both loops must
 * fetch the same two teams.
 */
using System;
using Game.Actor;
using Game.Core;
using Scripts.Utils;
using UnityEngine;

namespace Game.Match.Services
{
    public class ActorWatcherService : Service
    {
        public event Action<Actor.Actor> ActorAdded;
        public event Action<Actor.Actor> ActorRemoved;

        public ActorWatcherService()
        {
        }

        public override void Begin()
        {
            base.Begin();

            StartManagment();
        }

        public override void End()
        {
            StopManagment();

            base.End();
        }

        private void StartManagment()
        {
            // Only team indices 0 and 1 are watched; members of any other team raise nothing here.
            for (var i = 0; i < 2; i++)
            {
                var team = Team.TeamManager.GetTeamWithIndex(i);
                team.memberAddedEvent += OnTeamMemberAdded;
                team.memberRemovedEvent += OnTeamMemberRemoved;
            }
        }

        private void StopManagment()
        {
            for (var i = 0; i < 2; i++)
            {
                var team = Team.TeamManager.GetTeamWithIndex(i);
                team.memberAddedEvent -= OnTeamMemberAdded;
                team.memberRemovedEvent -= OnTeamMemberRemoved;
            }
        }

        private void OnTeamMemberAdded(Team.ITeamMember teamMember, Team.Team team)
        {
            // Members that are not Actor instances are logged and dropped, so subscribers receive
            // only actors.
            var actor = teamMember as Actor.Actor;
            if (actor == null)
            {
                Debug.LogErrorFormat("[ActorWatcherService] OnTeamMemberAdded teamMember is not actor. WTF?!");
                return;
            }

            ActorAdded.SafeInvoke(actor);
        }

        private void OnTeamMemberRemoved(
            Team.ITeamMember teamMember, 
            int index, 
            Team.Team team, 
            Damage.DamageInfo damageInfo)
        {
            // The removal index, team and damage info are discarded; subscribers get only the
            // actor.
            var actor = teamMember as Actor.Actor;
            if (actor == null)
            {
                Debug.LogErrorFormat("[ActorWatcherService] OnTeamMemberRemoved teamMember is not actor. WTF?!");
                return;
            }

            ActorRemoved.SafeInvoke(actor);
        }
    }
}
