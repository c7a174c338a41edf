/*
 * Plain settings object read by UniversalPopup: texts, buttons in display order, the behaviour
 * type, hide-button visibility and action, and whether any button click closes the popup.
 */
using System;

namespace GameUI
{
    public class UniversalPopupParameters
    {
        public enum PopupType
        {
            Dialog,
            SystemPopup,
            InfoPopup,
            Default,
            DialogWithUnclickableBg,
            InterruptDialogs,
            DialogWithoutResources
        };

        public string CaptionText;
        public string MainText;
        public ButtonForPopupParameters[] Buttons;
        /// <summary>
        /// Default maps to the window's BaseBehaviourPrefab in UniversalPopup.Start.
        /// </summary>
        public PopupType DialogType = PopupType.Default;
        public bool HideButton;
        /// <summary>
        /// Defaults to true, so every button closes the popup unless a caller sets this to false.
        /// </summary>
        public bool HideAfterAnyButtonClick = true;
        public Action OnHideAction;
    };
}
