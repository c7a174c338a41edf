/*
 * Shows a member count on a TextMesh, either for the local team or for whichever other team last
 * changed. Start subscribes to every team by walking the next chain from team 0 until it returns
 * to that team. On each event the friendly team is looked up again from the running team match.
 */
using UnityEngine;
using Game.Team;
using Game.Damage;
using Game.Match;

public class TeamMemberCounterFFI : MonoBehaviour
{
    public bool isFriendlyTeam;
    public string textFormat;

    private Game.Team.Team _firstTeam;
    private Game.Team.Team _friendlyTeam;
    private TextMesh _textMesh;

    private void Start()
    {
        SubscribeToTeamsEvents();

        _textMesh = GetComponent<TextMesh>();

        Game.Match.Match.instance.MatchStartedEvent += MatchStarted;
    }

    private void OnDestroy()
    {
        if (Game.Match.Match.instance != null)
            Game.Match.Match.instance.MatchStartedEvent -= MatchStarted;

        UnsubscribeTeamEvents();
    }

    private void MatchStarted()
    {
    }

    private void SubscribeToTeamsEvents()
    {
        _firstTeam = TeamManager.GetTeamWithIndex(0);
        Game.Team.Team t = _firstTeam;
        // The do-while loop relies on next leading back to the first team; the loop ends when it
        // does.
        do
        {
            t.memberRemovedEvent += TeamMemberRemoved;
            t.memberAddedEvent += TeamMemberAdded;
            t = t.next;
        } while (t != _firstTeam);
    }

    private void UnsubscribeTeamEvents()
    {
        Game.Team.Team t = _firstTeam;
        // This walks the same chain from _firstTeam, so it removes the handlers Start added.
        do
        {
            t.memberRemovedEvent -= TeamMemberRemoved;
            t.memberAddedEvent -= TeamMemberAdded;
            t = t.next;
        } while (t != _firstTeam);
    }

    private void TeamMemberAdded(ITeamMember teamMember, Game.Team.Team team)
    {
        UpdateFriendlyTeam();
        GetTeamCountAndUpdateText(team);
    }

    private void TeamMemberRemoved(ITeamMember teamMember, int index, Game.Team.Team team, DamageInfo damageInfo)
    {
        UpdateFriendlyTeam();
        GetTeamCountAndUpdateText(team);
    }

    private void GetTeamCountAndUpdateText(Game.Team.Team team)
    {
        if (isFriendlyTeam && _friendlyTeam != null)
        {
            // In friendly mode the friendly team's count is shown, whichever team fired the event.
            UpdateText(_friendlyTeam.Members.Count);
        }
        // For example, with isFriendlyTeam false and teams A (friendly) and B, a change in A
        // leaves the text unchanged, and a change in B shows B's count.
        if (!isFriendlyTeam && team != _friendlyTeam)
        {
            UpdateText(team.Members.Count);
        }
    }

    private void UpdateText(int teamMemberCount)
    {
        _textMesh.text = string.Format(textFormat, teamMemberCount);
    }

    private void UpdateFriendlyTeam()
    {
        // Outside a team match, _friendlyTeam keeps its previous value, which is null at first.
        ITeamMatch teamMatch = Game.Match.Match.instance as ITeamMatch;
        if (teamMatch != null )
            _friendlyTeam = teamMatch.team;
    }
}
