/*
 * Shows a plain level-up row with no unlock: Create builds it from a level-up info through the
 * shared Init path, and Construct writes the new level and the soft and hard currency rewards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class EmptyLevelUpListElement : AbstractLevelUpListElement
    {
        [SerializeField]
        private Text _levelLabel;
        [SerializeField]
        private Text _scLabel;
        [SerializeField]
        private Text _hcLabel;

        private const string PrefabPath = "UI/ListElements/LevelUp/EmptyLevelUpListElement";

        public static EmptyLevelUpListElement Create(Player.LevelUpInfo info, RectTransform parent)
        {
            var go = UIUtils.InstantinateElement(PrefabPath);
            var item = go.GetComponent<EmptyLevelUpListElement>();
            item.Init(new LevelUpElementData(info));
            item.SetParent(parent);
            return item;
        }

        public override void Construct()
        {
            _levelLabel.text = Data.LevelUp.newLevel.ToString();
            // The reward amounts go through the money formatter, while the level number uses plain
            // ToString.
            _scLabel.text = UIUtils.GetFormattedStringForMoney(Data.LevelUp.rewardSC);
            _hcLabel.text = UIUtils.GetFormattedStringForMoney(Data.LevelUp.rewardHC);
        }
    }
}
