/*
 * Settings for one popup button, passed to BaseButtonsForPopup.AddButton as AboutPopup does.
 */
using System;

namespace GameUI
{
    public class ButtonForPopupParameters
    {
        public const string DefaultPopupButtonPrefab = "UI/Popups/ButtonForPopup";
        public string Text;
        public ButtonDecisionColor Decision = ButtonDecisionColor.Neutral;
        public Action OnClick;
        public string PrefabPath = DefaultPopupButtonPrefab;
        public ContextActions.IAsyncButtonAction ButtonAction;
        public bool PropagateBehaviorOnHideClick;
        /// <summary>
        /// Defaults to Price.InvalidPrice; global:: selects the top-level Price type.
        /// </summary>
        public global::Price Price = global::Price.InvalidPrice;
        public UISounds Sound;

        public ButtonForPopupParameters() { }

        /// <summary>
        /// Copies all eight fields; the copy shares the same OnClick delegate and ButtonAction
        /// instance. A null argument throws NullReferenceException.
        /// </summary>
        public ButtonForPopupParameters(ButtonForPopupParameters parameters)
        {
            Text = parameters.Text;
            OnClick = parameters.OnClick;
            ButtonAction = parameters.ButtonAction;
            Decision = parameters.Decision;
            PropagateBehaviorOnHideClick = parameters.PropagateBehaviorOnHideClick;
            PrefabPath = parameters.PrefabPath;
            Price = parameters.Price;
            Sound = parameters.Sound;
        }
    }
}
