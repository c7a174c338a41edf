/*
 * List element that presents a mech in the level-up list. Create loads the prefab from its
 * resource path, wraps the mech in LevelUpElementData, then initialises and parents it. Construct
 * then fills the labels, the health and speed panels, the optional ability panel and the mech
 * render from Data.Mech alone, so the element must be built with a mech.
 */
using BattleMechs.Client;
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class MechLevelUpListElement : AbstractLevelUpListElement
    {
        private const string PrefabPath = "UI/ListElements/LevelUp/MechLevelUpListElement";
        [SerializeField] private Text _titleLabel;
        [SerializeField] private Text _descriptionLabel;
        [SerializeField] private Text _levelLabel;
        [SerializeField] private EquipmentRenderer _mechSprite;
        [SerializeField] private BaseInfoPanelElement _abilityInfo;
        [SerializeField] private BaseInfoPanelElement _healthInfo;
        [SerializeField] private BaseInfoPanelElement _speedInfo;

        public static MechLevelUpListElement Create(MechFullInfo mech, RectTransform parent)
        {
            var element = UIUtils.InstantinateElement(PrefabPath).GetComponent<MechLevelUpListElement>();
            element.Init(new LevelUpElementData(mech));
            element.SetParent(parent);
            return element;
        }

        public override void Construct()
        {
            _titleLabel.text = Data.Mech.Name;
            _descriptionLabel.text = Data.Mech.Description;
            _levelLabel.text = Data.Mech.DisplayLevel.ToString();

            _healthInfo.SetText(UIUtils.GetStringForBigValues(Data.Mech.HealthPoints, UIUtils.RoundRule.Ceiling));
            // Speed is formatted like health, rounded up, and followed by a space and the
            // localized "m/s" text.
            _speedInfo.SetText(UIUtils.GetStringForBigValues(Data.Mech.Speed, UIUtils.RoundRule.Ceiling) + " " + Localization.GetText("m/s"));

            var abilityName = Data.Mech.GetAbilityName();
            // The ability panel is switched on only for mechs with an ability name; otherwise this
            // method leaves it in whatever state the prefab gives it.
            if (!string.IsNullOrEmpty(abilityName))
            {
                // The ability icon name is appended to the UI/Icons/Params/ resource folder.
                _abilityInfo.SetImage(string.Format("UI/Icons/Params/{0}", Data.Mech.GetAbilityIcon()));
                _abilityInfo.SetText(Localization.GetText("level_up/robot_ability") + " " + Localization.GetText(abilityName));
                _abilityInfo.gameObject.SetActive(true);
            }
            
            _mechSprite.DeferredRenderMechWithDefaultEquip(Data.Mech);
        }
    }
}
