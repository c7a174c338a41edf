/*
 * Feeds the member counts of the local team and the next team in the ring to two components as
 * float values. It starts once the match's team is known, either at Start or on TeamAssignedEvent.
 * After that it refreshes each count on every member addition or removal, and OnDestroy detaches
 * from the same two teams.
 */
using Game.Common;
using Game.Damage;

namespace Game.Match
{
    using Game.Team;
    using UnityEngine;

    public class TeamMemberCountProvider : MonoBehaviour
    {
        /// <summary>
        /// Receives the local team's member count through IFloatValueDependent; if unset, the ally
        /// team is not watched.
        /// </summary>
        [SerializeField]
        private MonoBehaviour _allyCountDependentComponent;
        /// <summary>
        /// Receives the next team's member count through IFloatValueDependent; if unset, that team
        /// is not watched.
        /// </summary>
        [SerializeField]
        private MonoBehaviour _enemyCountDependentComponent;
        private Team _allyTeam;

        private void Start()
        {
            // Covers a component that starts after the team was already assigned.
            if (Match.instance.team != null)
            {
                OnTeamAssigned(Match.instance.team);
            }
            else
            {
                Match.instance.TeamAssignedEvent += OnTeamAssigned;
            }
        }

        private void OnDestroy()
        {
            // Once a team has been assigned, its handlers and the next team's are detached; before
            // that, only the TeamAssignedEvent subscription is removed.
            if (_allyTeam != null)
            {
                _allyTeam.memberAddedEvent -= OnAllyTeamMemberAdded;
                _allyTeam.memberRemovedEvent -= OnAllyTeamMemberRemoved;
                var enemyTeam = _allyTeam.next;
                if (enemyTeam != null)
                {
                    enemyTeam.memberAddedEvent -= OnEnemyTeamMemberAdded;
                    enemyTeam.memberRemovedEvent -= OnEnemyTeamMemberRemoved;
                }
                _allyTeam = null;
            }
            else if (Match.instance != null)
            {
                Match.instance.TeamAssignedEvent -= OnTeamAssigned;
            }

            _allyCountDependentComponent = null;
            _enemyCountDependentComponent = null;
        }

        private void OnTeamAssigned(Team team)
        {
            _allyTeam = team;
            // The count is written right away, so 3 members give 3f before any member event fires.
            if (_allyCountDependentComponent != null)
            {
                team.memberAddedEvent += OnAllyTeamMemberAdded;
                team.memberRemovedEvent += OnAllyTeamMemberRemoved;
                (_allyCountDependentComponent as IFloatValueDependent).floatValue = team.Members.Count;
            }
            if (_enemyCountDependentComponent != null)
            {
                var enemyTeam = team.next;
                // A ring of one team has no enemy, so the enemy count is left untouched.
                if (enemyTeam != team)
                {
                    enemyTeam.memberAddedEvent += OnEnemyTeamMemberAdded;
                    enemyTeam.memberRemovedEvent += OnEnemyTeamMemberRemoved;
                    (_enemyCountDependentComponent as IFloatValueDependent).floatValue = enemyTeam.Members.Count;
                }
            }
        }

        /// <summary>
        /// This handler is subscribed only when the ally component is set.
        /// </summary>
        private void OnAllyTeamMemberAdded(ITeamMember member, Team team)
        {
            (_allyCountDependentComponent as IFloatValueDependent).floatValue = team.Members.Count;
        }

        private void OnAllyTeamMemberRemoved(
            ITeamMember member, 
            int index, 
            Team team,
            DamageInfo damageInfo)
        {
            if (_allyCountDependentComponent != null)
            {
                (_allyCountDependentComponent as IFloatValueDependent).floatValue = team.Members.Count;
            }
        }

        private void OnEnemyTeamMemberAdded(ITeamMember member, Team team)
        {
            (_enemyCountDependentComponent as IFloatValueDependent).floatValue = team.Members.Count;
        }

        private void OnEnemyTeamMemberRemoved(
            ITeamMember member, 
            int index, 
            Team team,
            DamageInfo damageInfo)
        {
            if (_enemyCountDependentComponent != null)
            {
                (_enemyCountDependentComponent as IFloatValueDependent).floatValue = team.Members.Count;
            }
        }
    }
}
