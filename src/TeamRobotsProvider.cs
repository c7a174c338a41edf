/*
 * Feeds a TeamRobotsView with the member count of either the local team or the team after it in
 * the next chain. If no team is assigned yet, it shows zero and waits for TeamAssignedEvent. Once
 * a team is known, it sizes the view to MaxTeamSize and updates the count on add and remove
 * events.
 */
using System;
using UnityEngine;
using Game.Team;
using Game.Actor;
using Game.Match;
using Game.Weapon;
using Game.Damage;

public class TeamRobotsProvider : MonoBehaviour
{
    [SerializeField] private TeamRobotsView _view;
    [SerializeField] private bool _isMine;

    protected Game.Team.Team _team;

    protected virtual void Start()
    {
        if (Game.Match.Match.instance.team != null)
        {
            OnTeamAssigned(Game.Match.Match.instance.team);
        }
        else
        {
            Game.Match.Match.instance.TeamAssignedEvent += OnTeamAssigned;
            UpdateMembersCount(0);
        }
    }

    protected virtual void OnDestroy()
    {
        if (_team != null)
        {
            _team.memberAddedEvent -= TeamMemberAdded;
            _team.memberRemovedEvent -= TeamMemberRemoved;
        }
    }

    protected void SetMaxMemberCount(int count)
    {
        _view.SetupPlayersCount(count);
    }

    private void OnTeamAssigned(Game.Team.Team ally)
    {
        // Removing the handlers of an earlier assignment stops the old team from updating the
        // view.
        if (_team != null)
        {
            _team.memberAddedEvent -= TeamMemberAdded;
            _team.memberRemovedEvent -= TeamMemberRemoved;
        }

        if (_isMine)
        {
            _team = ally;
        }
        else
        {
            // For the other side, the team that follows ally in the next chain is used.
            _team = ally.next;
        }

        _team.memberAddedEvent += TeamMemberAdded;
        _team.memberRemovedEvent += TeamMemberRemoved;

        SetMaxMemberCount(Game.Match.Match.instance.MaxTeamSize);
        UpdateMembersCount(_team.Members.Count);
    }

    private void TeamMemberAdded(ITeamMember member, Game.Team.Team team)
    {
        // This reads _team rather than the event's team argument; only _team is subscribed, so
        // both refer to the same team.
        UpdateMembersCount(_team.Members.Count);
    }

    private void TeamMemberRemoved(ITeamMember member, int index, Game.Team.Team team, DamageInfo damageInfo)
    {
        UpdateMembersCount(_team.Members.Count);
    }

    private void UpdateMembersCount(int count)
    {
        _view.intValue = count;
    }
}
