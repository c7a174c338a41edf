/*
 * Keeps a TextMesh showing how many members the team on a named layer has, and reformats it on
 * each add or remove event. textFormat is a string.Format pattern whose {0} receives the count.
 */
using UnityEngine;
using Game.Team;
using Game.Damage;

public class TeamMemberCounter : MonoBehaviour
{
    public string teamLayerName;
    public string textFormat;

    private Game.Team.Team _team;
    private TextMesh _textMesh;

    private void Start()
    {
        _team = TeamManager.GetTeamWithLayer(LayerMask.NameToLayer(teamLayerName));
        // If no team is found on that layer, nothing is subscribed and the text is never updated.
        if (_team != null)
        {
            _team.memberAddedEvent += TeamMemberAdded;
            _team.memberRemovedEvent += TeamMemberRemoved;
            _textMesh = GetComponent<TextMesh>();
        }
    }

    private void OnDestroy()
    {
        if (_team != null)
        {
            _team.memberAddedEvent -= TeamMemberAdded;
            _team.memberRemovedEvent -= TeamMemberRemoved;
            _team = null;
            _textMesh = null;
        }
    }

    private void TeamMemberAdded(ITeamMember teamMember, Game.Team.Team team)
    {
        // The count is taken from the team passed by the event.
        UpdateText(team.Members.Count);
    }

    private void TeamMemberRemoved(ITeamMember teamMember, int index, Game.Team.Team team, DamageInfo damageInfo)
    {
        UpdateText(team.Members.Count);
    }

    private void UpdateText(int teamMemberCount)
    {
        _textMesh.text = string.Format(textFormat, teamMemberCount);
    }
}
