/*
 * Shows a welcome-bonus currency reward as one level-up list item. Create instantiates the prefab,
 * wraps the reward price in level-up data and runs Init, which calls Construct for valid data, and
 * then parents the item. Construct fills the title, description, amount and two icons with either
 * the gold or the silver set, depending on which currency the reward holds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class CurrencyWelcomeBonusListElement : AbstractLevelUpListElement
    {
        [SerializeField]
        private Text _titleLabel;
        [SerializeField]
        private Text _descriptionLabel;
        [SerializeField]
        private Text _countLabel;
        [SerializeField]
        private ChangeIconById _icon;
        [SerializeField]
        private ChangeIconById _currencyIcon;

        private const string PrefabPath = "UI/ListElements/LevelUp/CurrencyWelcomeBonusListElement";
        private const string ImageSilverId = "art_WelcomeBonus_Ag";
        private const string IconSilverId = "silver_currency_icon";
        private const string ImageGoldId = "art_WelcomeBonus_Au";
        private const string IconGoldId = "gold_currency_icon";

        /// <summary>
        /// The prefab at PrefabPath is expected to carry this component, since the item is fetched
        /// with GetComponent on the new object.
        /// </summary>
        public static CurrencyWelcomeBonusListElement Create(Price reward, RectTransform parent)
        {
            var go = UIUtils.InstantinateElement(PrefabPath);
            var item = go.GetComponent<CurrencyWelcomeBonusListElement>();
            item.Init(new LevelUpElementData(reward));
            item.SetParent(parent);
            return item;
        }

        public override void Construct()
        {
            // Hard currency is checked first, so a reward holding both currencies shows only the
            // gold amount. A reward holding neither leaves the prefab's default texts and icons
            // untouched.
            if (Data.Reward.Has(Price.CurrencyType.HARD))
            {
                _titleLabel.text = Game.Localization.Localization.GetText("hangar/welcome_bonus/gold_title", true);
                _descriptionLabel.text = Game.Localization.Localization.GetText("hangar/welcome_bonus/gold_desc", false);
                // The amount is shown with plain ToString, without the money formatting used by
                // other level-up items.
                _countLabel.text = Data.Reward.Get(Price.CurrencyType.HARD).ToString();
                // _icon gets the large bonus art and _currencyIcon gets the small currency icon,
                // each switched by id.
                ChangeIconById.Change(ImageGoldId, _icon.gameObject);
                ChangeIconById.Change(IconGoldId, _currencyIcon.gameObject);
            }
            else if (Data.Reward.Has(Price.CurrencyType.SOFT))
            {
                _titleLabel.text = Game.Localization.Localization.GetText("hangar/welcome_bonus/silver_title", true);
                _descriptionLabel.text = Game.Localization.Localization.GetText("hangar/welcome_bonus/silver_desc", false);
                _countLabel.text = Data.Reward.Get(Price.CurrencyType.SOFT).ToString();
                ChangeIconById.Change(ImageSilverId, _icon.gameObject);
                ChangeIconById.Change(IconSilverId, _currencyIcon.gameObject);
            }
        }
    }
}
