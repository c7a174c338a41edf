/*
 * Lays out the buttons of a clan's context popup. GetActions from the base class is given the clan
 * and returns an action count. When exactly two actions apply, the left padding and spacing are
 * both set to 30 to spread the pair out.
 */
using Game.Localization;

namespace GameUI {
    public class ClanStrategy : ClanContextBasePopupStrategy {
        private readonly ClanProfileWrapper _clanData;
        private const int SpecialCaseActionsCount = 2;
        private const int SpecialCaseLayoutSpacing = 30;

        public ClanStrategy(GridButtonsForPopup buttons, ClanProfileWrapper clanData, string source) : base(source) {
            _buttons = buttons;
            _clanData = clanData;
        }

        public override void BuildLayout() {
            if (GetActions(_clanData) == SpecialCaseActionsCount) {
                _buttons.Padding.left = SpecialCaseLayoutSpacing;
                _buttons.Spacing = SpecialCaseLayoutSpacing;
            }
        }
    }
}
