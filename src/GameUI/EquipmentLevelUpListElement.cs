/*
 * Shows a newly unlocked piece of equipment in the level-up list. Construct fills the name,
 * description and level, then fills three stat panels. For shields and energy shields, the first
 * panel shows shield HP, the second shows the regen rate or is hidden, and the third is hidden.
 * For other equipment, the panels show max damage, reload time and max range. Finally, the
 * renderer is asked to draw the equipment by its type id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class EquipmentLevelUpListElement : AbstractLevelUpListElement
    {
        [SerializeField]
        private Text _titleLabel;
        [SerializeField]
        private Text _descriptionLabel;
        [SerializeField]
        private Text _levelLabel;
        [SerializeField]
        private Text _damageLabel;
        [SerializeField]
        private EquipmentRenderer _equipRenderer;
        [SerializeField]
        private BaseInfoPanelElement _damageInfo;
        [SerializeField]
        private BaseInfoPanelElement _reloadInfo;
        [SerializeField]
        private BaseInfoPanelElement _rangeInfo;

        private const string PrefabPath = "UI/ListElements/LevelUp/EquipmentLevelUpListElement";

        public static EquipmentLevelUpListElement Create(EquipmentFullInfo equip, RectTransform parent)
        {
            var go = UIUtils.InstantinateElement(PrefabPath);
            var item = go.GetComponent<EquipmentLevelUpListElement>();
            item.Init(new LevelUpElementData(equip));
            item.SetParent(parent);
            return item;
        }

        public override void Construct()
        {
            _titleLabel.text = Data.Equipment.Name;
            _descriptionLabel.text = Data.Equipment.Description;
            _levelLabel.text = Data.Equipment.DisplayLevel.ToString();
            // Both shield display types reuse the damage panel for armor, swapping its icon and
            // caption text.
            if (Data.Equipment.displayType == EquipmentFullInfo.EquipmentDisplayType.EnergyShield || Data.Equipment.displayType == EquipmentFullInfo.EquipmentDisplayType.Shield)
            {
                _damageInfo.SetText(UIUtils.GetStringForBigValues(Data.Equipment.ShieldHp, UIUtils.RoundRule.Ceiling));
                _damageInfo.SetImage("UI/Icons/Params/ch_Shield");
                _damageLabel.text = Game.Localization.Localization.GetText("level_up/robot_armor", false);
                var regenerationValue = Data.Equipment.ShieldRegenRate;
                // A rate of zero or less hides the regen panel instead of showing zero. A rate of
                // 12 becomes "12", the localized hp text, a slash and the localized seconds text,
                // with the number rounded up by the Ceiling rule.
                if (regenerationValue > 0)
                {
                    var number = UIUtils.GetStringForBigValues(regenerationValue, UIUtils.RoundRule.Ceiling);
                    var hp = Game.Localization.Localization.GetText("hp", false);
                    var seconds = Game.Localization.Localization.GetText("seconds", false);
                    var value = $"{number} {hp}/{seconds}";
                    _reloadInfo.SetText(value);
                }
                else
                {
                    _reloadInfo.gameObject.SetActive(false);
                }

                _rangeInfo.gameObject.SetActive(false);
                
            }
            else
            {
                // All three values are rounded up by the Ceiling rule; reload gets the localized
                // seconds unit and range gets the text for the "m" key.
                _damageInfo.SetText(UIUtils.GetStringForBigValues(Data.Equipment.GetMaxDamage(), UIUtils.RoundRule.Ceiling));
                _reloadInfo.SetText(UIUtils.GetStringForBigValues(Data.Equipment.GetReloadTime(), UIUtils.RoundRule.Ceiling) + " " + Game.Localization.Localization.GetText("seconds", false));
                _rangeInfo.SetText(UIUtils.GetStringForBigValues(Data.Equipment.GetMaxRange(), UIUtils.RoundRule.Ceiling) + " " + Game.Localization.Localization.GetText("m", false));
            }
            // Runs for both branches, keyed by the equipment's type id.
            _equipRenderer.DeferredRenderEquipment(Data.Equipment.TypeId);
        }
    }
}
