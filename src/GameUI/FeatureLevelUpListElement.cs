/*
 * Shows a newly unlocked feature in the level-up list: Create builds it through the shared Init
 * path, and Construct looks up the feature's title and description by their localization keys and
 * switches the icon to the feature's icon id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class FeatureLevelUpListElement : AbstractLevelUpListElement
    {
        [SerializeField]
        private Text _titleLabel;
        [SerializeField]
        private Text _descriptionLabel;
        [SerializeField]
        private ChangeIconById _icon;

        private const string PrefabPath = "UI/ListElements/LevelUp/FeatureLevelUpListElement";

        public static FeatureLevelUpListElement Create(Player.FeatureFullInfo feature, RectTransform parent)
        {
            var go = UIUtils.InstantinateElement(PrefabPath);
            var item = go.GetComponent<FeatureLevelUpListElement>();
            item.Init(new LevelUpElementData(feature));
            item.SetParent(parent);
            return item;
        }

        public override void Construct()
        {
            _titleLabel.text = Game.Localization.Localization.GetText(Data.Feature.nameLoc, true);
            _descriptionLabel.text = Game.Localization.Localization.GetText(Data.Feature.descriptionLoc, false);
            ChangeIconById.Change(Data.Feature.iconId, _icon.gameObject);
        }
    }
}
