/*
 * Fills one row of the active buffs list from a ClientBuffInfo: the personal and clan percentages,
 * plus the icon and tint for its kind.
 */
using System;
using BattleMechs.Client.Message.Buff;
using Game.Match;
using Game.UI.MatchMaking.Tooltip;
using UnityEngine;
using UnityEngine.UI;
using WWR.UI.Components;

namespace GameUI
{
    public class ActiveBuffsListElement : MonoBehaviour
    {
        [SerializeField] private GameObject _icon;
        
        [SerializeField] private TintSwitcher _color;
        [SerializeField] private GameObject _personalPanel;
        [SerializeField] private Text _personalPercent;
        [SerializeField] private GameObject _clanPanel;
        [SerializeField] private Text _clanPercent;

        private const string PercentageFormat = "{0}%";
        
        public void Setup(ClientBuffInfo info)
        {
            // Percentages are shown as magnitudes, so -15 becomes "15%"; each panel is shown only
            // for a non-zero value.
            _personalPercent.text = string.Format(PercentageFormat, Math.Abs(info.Personal));
            _personalPanel.SetActive(info.Personal != 0);
            _clanPercent.text = string.Format(PercentageFormat, Math.Abs(info.Clan));
            _clanPanel.SetActive(info.Clan != 0);
            // The icon and the tint are both looked up by the enum name of Kind.
            ChangeIconById.Change(info.Kind.ToString(), _icon);
            _color.SetTint(info.Kind.ToString());
        }
    }
}
