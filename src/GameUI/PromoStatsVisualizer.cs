using BattleMechs.Client.Message.balance;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    /// <summary>
    /// One cell of the promotion table: the level of a rank and the item's main value at it
    /// (a mech's health, a weapon's damage), or an empty cell.
    /// </summary>
    public class PromoStatsVisualizer : MonoBehaviour
    {
        [SerializeField] private Text _level;
        [SerializeField] private Text _value;
        [SerializeField] private GameObject _content;

        public void SetMech(MechBalance balance)
        {
            Set(balance.DisplayLevel, UIUtils.GetStringForBigValues(balance.HealthPoints, UIUtils.RoundRule.Ceiling));
        }

        public void SetEquip(EquipBalance balance)
        {
            Set(balance.DisplayLevel, balance.DamageUI);
        }

        public void SetEmpty()
        {
            if (_content != null)
            {
                _content.SetActive(false);
            }
            _level.text = string.Empty;
            _value.text = string.Empty;
        }

        private void Set(int level, string value)
        {
            if (_content != null)
            {
                _content.SetActive(true);
            }
            _level.text = level.ToString();
            _value.text = value;
        }
    }
}
