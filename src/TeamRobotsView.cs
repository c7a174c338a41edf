/*
 * Shows a row of robot icons, one foreground per team slot, and lights them up to the current
 * count. The template foreground itself is slot zero. SetupPlayersCount clones background and
 * foreground pairs beside the templates.
 */
using UnityEngine;
using System.Collections.Generic;
using Game.Common;

public class TeamRobotsView : MonoBehaviour, IIntValueDependent
{
    [SerializeField] private GameObject _teamMemberBackground;
    [SerializeField] private GameObject _teamMemberForeground;

    [SerializeField] private bool _reverseOrder;

    private int _maxTeamSize;

    private List<GameObject> _teamMembers = new List<GameObject>();

    private void Awake()
    {
        _teamMembers.Add(_teamMemberForeground);
    }

    public void SetupPlayersCount(int playersCount)
    {
        if (_maxTeamSize == playersCount)
        {
            return;
        }

        int membersToAdd = playersCount - _maxTeamSize;
        _maxTeamSize = playersCount;

        // Starting from 0, playersCount 5 gives membersToAdd 5, and the loop from 1 adds 4 clones:
        // 5 slots with the template. A smaller count adds nothing and removes nothing.
        for (int i = 1; i < membersToAdd ; i++)
        {
            GameObject background = Instantiate(_teamMemberBackground);
            background.transform.SetParent(_teamMemberBackground.transform.parent, false);

            GameObject foreground = Instantiate(_teamMemberForeground);
            foreground.transform.SetParent(_teamMemberForeground.transform.parent, false);

            _teamMembers.Add(foreground);
        }

    }

    public int intValue
    {
        set
        {
            for (int i = 0; i < _teamMembers.Count; i++)
            {
                // Slots with an index below value are shown; _reverseOrder fills from the last
                // slot. For example, with 5 slots and value 2, slots 0 and 1 are lit normally, or
                // slots 4 and 3 when reversed.
                _teamMembers[_reverseOrder ? _teamMembers.Count - i - 1 : i].SetActive(value > i);
            }
        }
    }
}
