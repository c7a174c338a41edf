/*
 * One selectable row in a list of duel team members used to pick a team leader. Create builds the
 * row from its prefab and puts its toggle in a shared ToggleGroup. SetDuelSlot then fills the name
 * and level, shades the background by position and switches the first row on. Each time a row
 * turns on, its slot's player id is passed to the onSelect callback.
 */
using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DuelChangeTeamLeaderElement : MonoBehaviour {

    [SerializeField]
    private Toggle _toggle;
    [SerializeField]
    private Image _background;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _level;

    private ToggleGroup _group;
    private DuelSlot _duelSlot;
    private Action<string> _onSelect;

    public static DuelChangeTeamLeaderElement Create(ToggleGroup group)
    {
        var element = UIUtils.InstantinateElement("UI/ListElements/ChangeDuelTeamLeaderListElement").GetComponent<DuelChangeTeamLeaderElement>();
        element._toggle.group = group;
        return element;
    }

    public void SetDuelSlot(DuelSlot duelSlot, int index, Action<string> onSelect)
    {
        _duelSlot = duelSlot;

        // Even indices get alpha .3 and odd indices get .5, so index 0 is .3 and index 1 is .5,
        // which gives alternating stripes.
        SetTransparency(index % 2 == 0);

        // The first row starts selected, so a default leader is reported without any click.
        _toggle.isOn = index == 0;
        _onSelect = onSelect;

        if (_duelSlot.Profile != null)
        {
            // A profile with a clan gets its tag as a prefix, for example "[ABC] Name". A slot
            // with no profile keeps the prefab's name and level text.
            _name.text = _duelSlot.Profile.Clan != null ? string.Format("[{0}] {1}", _duelSlot.Profile.Clan.Details.Abbreviation, _duelSlot.Profile.Player.Name) : _duelSlot.Profile.Player.Name;
            _level.text = duelSlot.Profile.Player.Level.ToString();
        }

        if (_toggle.isOn)
        {
            // Reports the default selection at once. The toggle was set on before _onSelect was
            // assigned, so OnToggledChange could not report it.
            _onSelect.SafeInvoke(_duelSlot.PlayerId);
        }
    }

    public void OnToggledChange(bool state)
    {
        if (state)
        {
            _onSelect.SafeInvoke(_duelSlot.PlayerId);
        }
    }

    private void SetTransparency(bool odd)
    {
        _background.color = new Color(_background.color.r, _background.color.g, _background.color.b, odd ? .3f : .5f);
    }
}
