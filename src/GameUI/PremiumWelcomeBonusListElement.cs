/*
 * Level-up list element for a premium-time bonus. Create builds it from an hour count, and
 * Construct shows those hours formatted by UIUtils.GetStringForHours.
 */
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class PremiumWelcomeBonusListElement : AbstractLevelUpListElement
    {
        private const string PrefabPath = "UI/ListElements/LevelUp/PremiumWelcomeBonusListElement";
        [SerializeField] private Text _countLabel;

        public static PremiumWelcomeBonusListElement Create(int hours, RectTransform parent)
        {
            var element = UIUtils.InstantinateElement(PrefabPath).GetComponent<PremiumWelcomeBonusListElement>();
            element.Init(new LevelUpElementData(hours));
            element.SetParent(parent);
            return element;
        }

        public override void Construct()
        {
            // Data.PremiumHours is the hour count that was given to Create.
            _countLabel.text = UIUtils.GetStringForHours(Data.PremiumHours, true);
        }
    }
}
