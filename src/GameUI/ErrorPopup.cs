/*
 * Error popup built on UniversalPopup, using the ErrorPopup prefab as a system dialog with one
 * button. Every Create overload passes through to the main Create, which fills in a localized OK
 * label when no button text is given. An optional persistent event is dispatched when the popup
 * wakes, and the popup then closes whenever that event is dispatched again.
 */
using System;
using Game;
using Game.Localization;
using Game.Utils;
using UnityEngine;

namespace GameUI
{
    public class ErrorPopup : UniversalPopup
    {
        private const string PrefabPath = "UI/Popups/ErrorPopup";

        [SerializeField]
        private PersistentEvent _popupShownEvent;

        public static UniversalPopup Create(Action onOk, string captionText, string infoText, string textButtonOk, bool hideOnButtonClick = true)
        {
            // Null or empty text falls back to the localized OK tag, so callers can pass "", which
            // is the overloads' default.
            if (String.IsNullOrEmpty(textButtonOk))
                textButtonOk = Localization.GetText(OkTag, true);

            var parameters = new UniversalPopupParameters
            {
                CaptionText = captionText,
                MainText = infoText,
                HideButton = false,
                DialogType = UniversalPopupParameters.PopupType.SystemPopup,
                HideAfterAnyButtonClick = hideOnButtonClick,
                Buttons = new[]
                {
                    new ButtonForPopupParameters
                    {
                        Text = textButtonOk,
                        OnClick = onOk
                    }
                }
            };

            return Create(parameters, PrefabPath);
        }

        protected override void Awake()
        {
            base.Awake();

            // Dispatching before subscribing keeps this popup from closing on its own dispatch,
            // while popups already subscribed to the same event get Close.
            if (_popupShownEvent != null)
            {
                _popupShownEvent.Dispatch();
                _popupShownEvent.Dispatched += Close;
            }
        }

        public override void OnDestroy()
        {
            if (_popupShownEvent != null)
                _popupShownEvent.Dispatched -= Close;

            base.OnDestroy();
        }

        public static UniversalPopup Create(string infoText, Action onOk = null, string buttonText = "")
        {
            // No caption; the info text alone becomes the main text.
            return Create(onOk, string.Empty, infoText, buttonText);
        }

        public static UniversalPopup Create(string captionText, string infoText, Action onOk = null, string buttonText = "")
        {
            return Create(onOk, captionText, infoText, buttonText);
        }

        public static UniversalPopup CreateNoConnection(Action onOk = null)
        {
            // Shows the localized loading error with a localized Refresh button, which runs onOk.
            return Create(Localization.GetText("error/hangar_loading", false), onOk, Localization.GetText("Refresh", true));
        }

        public static UniversalPopup CreateNoClose(string infoText, Action onOk = null, string buttonText = "")
        {
            // Passing false for hideOnButtonClick leaves the popup open after the button is
            // clicked, so closing it is left to onOk or other code.
            return Create(onOk, string.Empty, infoText, buttonText, false);
        }
    }
}
