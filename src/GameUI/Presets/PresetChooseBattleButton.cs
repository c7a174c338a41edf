/*
 * In-battle preset button that swaps its normal look for a test-drive icon when the preset lies
 * beyond the hangar preset limit, or when no server parameters are loaded.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI.Presets
{
    public class PresetChooseBattleButton : BasePresetsChooseButton
    {
        [SerializeField] private GameObject _defaultView;
        [SerializeField] private Image _testDriveIcon;
        [SerializeField] private PresetIconCollection _presetIcons;
        
        public override void Init(int index, State state)
        {
            base.Init(index, state);
            // With a limit of 3, indexes 0 to 2 keep the default view, and index 3 shows the icon
            // from the match presets service or the collection's fallback sprite.
            if (Player.serverCustomParamsData == null || index >= Player.serverCustomParamsData.HangarPresetsConfig.HangarPresetsMaxCount)
            {
                _defaultView.SetActive(false);
                _testDriveIcon.gameObject.SetActive(true);
                string iconName = Game.Core.MatchContext.MatchPresetsService.TryGetIcon(index);
                _testDriveIcon.sprite = _presetIcons.GetSpriteOrDefault(iconName);
            }
        }
    }
}
