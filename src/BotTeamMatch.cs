/*
 * Adds team elimination and timeout scoring to a bot match. At match start it subscribes to member
 * removal on every team in the ring reached through Team.next. A team left with no members gets a
 * deadline of now plus the destruction timeout. One coroutine waits for the earliest deadline and,
 * if that team is still empty, ends the match: Defeat for the player's team, Victory otherwise.
 * StopTeamManagement unsubscribes and ends the check loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Actor;
using Game.Match;
using Game.Team;
using UnityEngine;

public abstract class BotTeamMatch : BotMatch, IMatch, ITeamMatch
{
    /// <summary>
    /// Per-team deadline in Time.time seconds, stored at the team's index, after which an empty
    /// team counts as destroyed.
    /// </summary>
    private class TeamInfo
    {
        public float CheckTime;
    }

    /// <summary>
    /// Seconds an empty team must stay empty. StartMatch sets it from the server parameters when
    /// they hold 0 or more, else it is 15.
    /// </summary>
    private int _teamDestructedTimeout;
    private const int TeamDestructedTimeoutDefault = 15;
    private TeamInfo[] TeamsInfo { get; set; }
    /// <summary>
    /// Cleared by StopTeamManagement so a running check coroutine leaves its loop at its next pass.
    /// </summary>
    private bool _shouldCheckTeamDestruction;
    /// <summary>
    /// Keeps the check coroutine single. Teams that empty later only record their deadline for the
    /// running loop to pick up.
    /// </summary>
    private bool _isTeamDestructedCheckCoroutineRunning;

    public new Game.Team.Team team
    {
        get{return base.team;}
        set{base.team = value;}
    }

    protected override void OnDestroy()
    {
        // MatchFinished already stops management, so it is stopped here only when the object is
        // destroyed mid-match.
        if (matchState == MatchState.InProgress)
        {
            StopTeamManagement();
        }
        base.OnDestroy();
    }

    protected override void StartMatch()
    {
        // A server value of 0 makes an empty team count as destroyed after about 0.1 seconds; a
        // negative value falls back to 15.
        _teamDestructedTimeout = Player.serverCustomParamsData != null && Player.serverCustomParamsData.BotTeamDestructionTimeout >= 0 ? Player.serverCustomParamsData.BotTeamDestructionTimeout : TeamDestructedTimeoutDefault;
        base.StartMatch();
        StartTeamManagement();
    }

    protected override void MatchFinished(MatchState finishState)
    {
        StopTeamManagement();
        base.MatchFinished(finishState);
        // Cleared after the base call; BotMatch then refuses to add bots.
        team = null;
    }

    protected virtual void StartTeamManagement()
    {
        // Holds two slots, so every team index reached in the ring must be 0 or 1.
        TeamsInfo = new TeamInfo[2];

        Game.Team.Team firstTeam = TeamManager.GetTeamWithIndex(0);
        // register for destruction event of all
        for(Game.Team.Team checkTeam = firstTeam;checkTeam != null; checkTeam = checkTeam.next)
        {
            StartTeamManagement(checkTeam);

            // Teams form a ring through next. Stopping when next returns to the first team visits
            // each team once, and a null next also ends the walk.
            if(checkTeam.next == firstTeam)
                break;
        }

        // check for some empty teams that should be destructed...
        for(Game.Team.Team checkTeam = firstTeam;checkTeam != null; checkTeam = checkTeam.next)
        {
            // Catches teams already empty at start, which never raise a removal event.
            CheckTeamDestruction(checkTeam);

            if(checkTeam.next == firstTeam)
                break;
        }
    }

    protected virtual void StartTeamManagement(Game.Team.Team team)
    {
        TeamsInfo[team.index] = new TeamInfo();
        team.memberRemovedEvent += TeamMemberRemoved;
    }

    protected virtual void StopTeamManagement()
    {
        _shouldCheckTeamDestruction = false;

        Game.Team.Team firstTeam = TeamManager.GetTeamWithIndex(0);
        // unregister from destruction event of all
        for(Game.Team.Team checkTeam = firstTeam;checkTeam != null; checkTeam = checkTeam.next)
        {
            StopTeamManagement(checkTeam);

            if(checkTeam.next == firstTeam)
                break;
        }
    }

    protected virtual void StopTeamManagement(Game.Team.Team team)
    {
        team.memberRemovedEvent -= TeamMemberRemoved;
    }

    protected virtual void TeamMemberRemoved(ITeamMember member, int index, Game.Team.Team team, Game.Damage.DamageInfo damageInfo)
    {
        CheckMemberDestruction(member, index, team, damageInfo);
    }

    protected virtual void CheckMemberDestruction(ITeamMember member, int index, Game.Team.Team team, Game.Damage.DamageInfo damageInfo)
    {
        CheckTeamDestruction(team);
    }

    protected virtual void CheckTeamDestruction(Game.Team.Team team)
    {
        // if team destructed -> check go to check coroutine!
        if(team.Members.Count <= 0)
        {
            // Every emptying re-arms the deadline: a team emptied at Time.time 30 with timeout 15
            // is due at 45.
            TeamsInfo[team.index].CheckTime = Time.time + _teamDestructedTimeout;
            if(!_isTeamDestructedCheckCoroutineRunning)
            {
                StartCoroutine(TeamDestructionCheckCoroutine(_teamDestructedTimeout));
            }
        }

    }

    protected virtual void TeamDestructed(Game.Team.Team destructedTeam)
    {
        if (matchState == MatchState.InProgress)
        {
            // Losing the player's own team is a defeat; any other destroyed team means victory.
            MatchFinished(destructedTeam == team ? MatchState.Defeat : MatchState.Victory);
        }
    }

    protected override MatchState CalculateTimeoutMatchResult()
    {
        Game.Team.Team firstTeam = TeamManager.GetTeamWithIndex(0);
        int lessMembersCount = firstTeam.Members.Count;
        int mostMembersCount = lessMembersCount;
        Game.Team.Team mostMembersTeam = firstTeam;
        // Walks the rest of the ring tracking the smallest and largest member counts. With 2 and 4
        // members, team 1 has most and the result is Victory only if it is the player's team;
        // equal counts give Draw.
        for(Game.Team.Team checkTeam = firstTeam.next;checkTeam != firstTeam; checkTeam = checkTeam.next)
        {
            int checkMembersCount = checkTeam.Members.Count;
            if(checkMembersCount < lessMembersCount)
                lessMembersCount = checkMembersCount;
            else
            if(mostMembersCount < checkMembersCount)
            {
                mostMembersCount = checkMembersCount;
                mostMembersTeam = checkTeam;
            }
        }

        return lessMembersCount < mostMembersCount ? (mostMembersTeam == team ? MatchState.Victory : MatchState.Defeat) : MatchState.Draw;
    }

    IEnumerator TeamDestructionCheckCoroutine(float timeout)
    {
        _shouldCheckTeamDestruction = true;
        _isTeamDestructedCheckCoroutineRunning = true;

        // The extra 0.1 seconds makes Time.time pass a deadline set at the same moment.
        yield return new WaitForSeconds(timeout + 0.1f);

        while(_shouldCheckTeamDestruction)
        {
            float minCheckTime = Single.MaxValue;
            Game.Team.Team firstDestructedTeam = null;
            // Starts at the player's team; if team is null the loop is skipped and the coroutine
            // ends.
            for(Game.Team.Team checkTeam = team;checkTeam != null; checkTeam = checkTeam.next)
            {
                if(checkTeam.Members.Count <= 0)
                {
                    float checkTime = TeamsInfo[checkTeam.index].CheckTime;
                    if(checkTime < minCheckTime)
                    {
                        minCheckTime = checkTime;
                        firstDestructedTeam = checkTeam;
                    }
                }

                if(checkTeam.next == team)
                    break;
            }

            // Picks the empty team with the earliest deadline. If no team is empty any more, the
            // loop ends without finishing the match.
            if(firstDestructedTeam != null)
            {
                float t = Time.time;
                if(minCheckTime <= t)
                {
                    TeamDestructed(firstDestructedTeam);
                    break;
                }
                else
                {
                    // Deadline not reached yet, for example re-armed by a later emptying. Wait out
                    // the rest, then re-check, since the team may refill meanwhile.
                    yield return new WaitForSeconds(minCheckTime - t + 0.1f);
                }
            }
            else
            {
                break;
            }
        }

        // Reset on every exit so the next empty team can start a new coroutine.
        _shouldCheckTeamDestruction = false;
        _isTeamDestructedCheckCoroutineRunning = false;

        yield break;
    }
}
