/*
 * Shows one squad member or duel participant row before combat. Both Set overloads reset the
 * background to the normal color, clear the status text and hide the leaver and disconnect icons,
 * so SetLeavedState or SetOfflineState must be called after Set to take effect. Names get a clan
 * prefix when a clan is known, e.g. "[ABC] Pilot".
 */
using BattleMechs.Client.Api.V1.Duels;
using Game.Core;
using Game.Localization;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class PrecombatSquadListElement : MonoBehaviour
{
    [SerializeField] Image _background;
    [SerializeField] Color _normalColor;
    [SerializeField] Color _inactiveColor;
    [SerializeField] Color _emptyColor;
    [SerializeField] Image _squadLeaderIcon;
    [SerializeField] Image _duelSecondTeamLeaderIcon;
    [SerializeField] Text _level;
    [SerializeField] Text _name;
    [SerializeField] Text _status;
    [SerializeField] Image _leaverIcon;
    [SerializeField] Image _disconnecterIcon;
    [SerializeField] Image _myPlayerIcon;
    [SerializeField] GameObject _infoPanel;
    [SerializeField] GameObject _emptyPanel;

    private const string DisconnectedTag = "precombat/squad_player_lostconnection";
    private const string LeavedTag = "precombat/squad_player_left";

    /// <summary>
    /// Leaves the duel team leader icon as it was.
    /// </summary>
    public void Set(SquadSlot squadPlayer)
    {
        _myPlayerIcon.gameObject.SetActive(squadPlayer.PlayerProfile.Player.Id.Equals(Player.id));
        _squadLeaderIcon.gameObject.SetActive(squadPlayer.IsLeader);
        _level.text = squadPlayer.PlayerProfile.Player.Level.ToString();
        _background.color = _normalColor;
        _status.text = string.Empty;
        _disconnecterIcon.gameObject.SetActive(false);
        _leaverIcon.gameObject.SetActive(false);

        _name.text = squadPlayer.PlayerProfile.Clan == null
            ? squadPlayer.PlayerProfile.Player.Name
            : string.Format("[{0}] {1}", squadPlayer.PlayerProfile.Clan.Details.Abbreviation, squadPlayer.PlayerProfile.Player.Name);
    }
    /// <summary>
    /// A null slot leaves the row untouched, and a slot without a profile keeps the previous level
    /// and name text. The squad leader icon marks the duel master and the second icon marks the
    /// other team's leader; with no valid duel, both stay hidden.
    /// </summary>
    public void Set(DuelSlot duelSlot)
    {
        if (duelSlot == null)
        {
            return;
        }

        var profile = duelSlot.Profile;
        if (profile != null)
        {
            _level.text = profile.Player.Level.ToString();
            _name.text = profile.Clan == null
                ? profile.Player.Name
                : string.Format("[{0}] {1}", profile.Clan.Details.Abbreviation, profile.Player.Name);
        }

        _myPlayerIcon.gameObject.SetActive(string.Equals(duelSlot.PlayerId, Player.id));
        var role = DuelManager.HasValidDuel ? PlayerContext.DuelManager.Duel.PlayerRole(duelSlot.PlayerId) : DuelInfo.Role.None;
        _squadLeaderIcon.gameObject.SetActive(role == DuelInfo.Role.DuelMaster);
        _duelSecondTeamLeaderIcon.gameObject.SetActive(role == DuelInfo.Role.TeamLeader);
        _background.color = _normalColor;
        _status.text = string.Empty;
        _disconnecterIcon.gameObject.SetActive(false);
        _leaverIcon.gameObject.SetActive(false);
    }

    public void SetLeavedState()
    {
        _background.color = _inactiveColor;
        _status.text = Localization.GetText(LeavedTag);
        _leaverIcon.gameObject.SetActive(true);
    }

    public void SetOfflineState()
    {
        _background.color = _inactiveColor;
        _status.text = Localization.GetText(DisconnectedTag);
        _disconnecterIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clearing the empty state restores the normal color, which replaces any earlier leaver or
    /// offline color.
    /// </summary>
    public void SetEmptyState(bool empty)
    {
        _emptyPanel.SetActive(empty);
        _infoPanel.SetActive(!empty);
        _background.color = empty ? _emptyColor : _normalColor;
    }
}
