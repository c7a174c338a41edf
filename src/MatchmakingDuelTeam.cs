/*
 * Shows one duel team as a fixed column of six precombat list rows, which Awake creates once and
 * RefreshTeam reuses. RefreshTeam tints the header by whether the team is the player's own. It
 * shows the rows only when the team is ready and the hint otherwise. It then fills each row from
 * the slot at the same index, or marks it empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MatchmakingDuelTeam : MonoBehaviour
{
    [SerializeField] private RectTransform _container;
    [SerializeField] private GameObject _hint;
    [SerializeField] private Image _header;
    [SerializeField] private Color _myTeamColor;
    [SerializeField] private Color _opponentTeamColor;

    private const string ElementPrefabPath = "UI/ListElements/PrecombatSquadListElement";

    /// <summary>
    /// Both the row count and the loop bound; slots past the sixth are never displayed.
    /// </summary>
    private const int TeamSize = 6;
    private readonly List<PrecombatSquadListElement> _members = new List<PrecombatSquadListElement>();

    private void Awake()
    {
        for (int i = 0; i < TeamSize; i++)
        {
            PrecombatSquadListElement element =
                UIUtils.InstantinateElement(ElementPrefabPath).GetComponent<PrecombatSquadListElement>();
            element.transform.SetParent(_container, false);
            element.SetEmptyState(true);
            _members.Add(element);
        }
    }

    public void RefreshTeam(DuelTeam team)
    {
        // With no team or no slots, both the rows and the hint are hidden and the header keeps its
        // last colour.
        if (team == null || team.Slots == null || team.Slots.Count <= 0)
        {
            _container.gameObject.SetActive(false);
            _hint.SetActive(false);
            return;
        }

        _header.color = team.IsMine ? _myTeamColor : _opponentTeamColor;
        _container.gameObject.SetActive(team.Ready);
        _hint.SetActive(!team.Ready);

        for (int i = 0; i < TeamSize; i++)
        {
            // Indices past the slot list count as empty; for example, 4 slots leave rows 4 and 5
            // empty.
            DuelSlot member = i < team.Slots.Count ? team.Slots[i] : null;
            if (member == null)
            {
                _members[i].SetEmptyState(true);
                continue;
            }

            _members[i].SetEmptyState(false);
            // Only member states load player data; a slot in any other state shows as a non-empty
            // row that keeps whatever it showed before.
            if (member.State == DuelSlot.SlotState.OfflineMember || member.State == DuelSlot.SlotState.OnlineMember)
                _members[i].Set(member);

            // Offline members are first filled with their data by Set, then marked offline on top
            // of it.
            if (member.State == DuelSlot.SlotState.OfflineMember)
                _members[i].SetOfflineState();
        }
    }
}
