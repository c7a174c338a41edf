/*
 * Shows one squad slot as a row in a leadership choice. SetUpSlot fills the name, prefixed with
 * the clan abbreviation in brackets when the player has a clan, and the level. It then joins this
 * object's Toggle to the parent's ToggleGroup and preselects the first row. SelectionState reads
 * that toggle, so SetUpSlot must run first.
 */
using UnityEngine;
using BattleMechs.Client.Api.V1.Squads2;
using UnityEngine.UI;

public class ChangeSquadLeadershipListElement : MonoBehaviour
{
    private ToggleGroup _group;
    private Toggle _radioButton;

    [SerializeField] private Text _name;
    [SerializeField] private Text _level;
    private Image _background;

    public bool SelectionState => _radioButton.isOn;
    public SquadSlot SquadSlot { get; private set; }

    public void SetUpSlot(SquadSlot slot, int index)
    {
        _name.text = slot.PlayerProfile.Clan != null
            ? $"[{slot.PlayerProfile.Clan.Details.Abbreviation}] {slot.PlayerProfile.Player.Name}"
            : slot.PlayerProfile.Player.Name;

        _level.text = slot.PlayerProfile.Player.Level.ToString();
        _radioButton = GetComponent<Toggle>();
        _group = transform.parent.GetComponent<ToggleGroup>();
        _radioButton.group = _group;

        // Index 0 counts as odd and gets alpha 0.3, index 1 gets 0.5, and so on alternately.
        SetTransparency(index % 2 == 0);
        _radioButton.isOn = index == 0;

        SquadSlot = slot;
    }

    private void SetTransparency(bool odd)
    {
        // The Image is looked up on first use; without one the row keeps its colour.
        if (_background == null)
        {
            _background = GetComponent<Image>();
            if (_background == null) return;
        }

        _background.color = new Color(_background.color.r, _background.color.g, _background.color.b, odd ? 0.3f : 0.5f);
    }
}
