/*
 * Builds a gift popup with its default button hidden and an unclickable background, running the
 * caller's action when the popup hides.
 */
using System;

namespace GameUI {
    public class ClanGiftPopup : UniversalPopup {
        public static UniversalPopup Create(string mainText, Action onOkClicked) {
            var createPopup = new UniversalPopupParameters
            {
                HideButton = true,
                MainText = mainText,
                OnHideAction = onOkClicked,
                DialogType = UniversalPopupParameters.PopupType.DialogWithUnclickableBg
            };
            return Create(createPopup, "UI/Popups/ClanGiftPopup");
        }
    }
}
