/*
 * Popup window for a lottery set. SetData fills the set widget from the container settings, stores
 * the end time and swaps the border frame by style id. LateUpdate then refreshes a countdown every
 * frame and closes the window once the end time has passed. Clicking the set widget is
 * re-dispatched as OnSetButtonClick. Both the close button and the countdown go through Close,
 * which plays the exit animation when an AnimationStateController is present and only then runs
 * the base close.
 */
using BattleMechs.Client.Message.Gacha;
using MVCS.View.Gacha.List.Widgets;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Game.Core;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Component = strange.extensions.injector.api.Component;
using GameObject = UnityEngine.GameObject;

namespace MVCS.View.Gacha.LotteryStartPopup {
    public class LotteryStartPopup : GameUI.WindowView {
        public readonly Signal OnSetButtonClick = new Signal();

        private long _endDate;

        public LotteryStartPopup() {
        }

        public static void Create() {
            var widget = UIUtils.InstantinateElement("UI/Popups/Gacha/LotteryStartPopup").GetComponent<LotteryStartPopup>();
        }

        private LotteryListWidget SetWidget {
            get { return _.RequireLinks<LotteryListWidget>("#setWidget"); }
        }

        private ButtonLinks CloseButton {
            get { return _.RequireLinks<ButtonLinks>("#setWidget#closeButton"); }
        }

        private TextLinks Timer {
            get { return _.RequireLinks<TextLinks>("#setWidget#timer"); }
        }

        private ChangeIconById Border {
            get { return _.GetComponent<ChangeIconById>("#setWidget#borderFrame"); }
        }

        private AnimationStateController AnimationController {
            get { return _.GetComponent<AnimationStateController>(LinkNode.RootKey); }
        }

        protected override void OnRegister() {
            base.OnRegister();
            SetWidget.OnClick.MapListener(OnSetButtonClick.Dispatch).DisposeWith(this);
            // The set widget is disposed together with the popup.
            SetWidget.DisposeWith(this);
            CloseButton.OnClick.MapListener(Close).DisposeWith(this);
        }

        public override void OnShow() {
            base.OnShow();
            UISoundsController.instance.PlaySound(UISounds.PromoPopupShow);
        }

        public void SetData(GachaContainerSettings lotteryContainer) {
            SetWidget.Setup(lotteryContainer);
            _endDate = lotteryContainer.ToTime;
            ShowBorder(lotteryContainer.LotteryStyleId);
        }

        private void LateUpdate() {
            // Integer division: a difference of 65500 gives 65, which is passed to
            // GetStringForSeconds. Division truncates toward zero, so a difference from -999 to 0
            // still gives 0, and the window closes only once the difference reaches -1000.
            var delta = (_endDate - ServerTimeUtils.currentServerTime)/1000;
            bool preventClose = delta >= 0;
            if(preventClose) {
                var secondsStr = UIUtils.GetStringForSeconds(delta);
                Timer.Value.TrySetText(secondsStr);
            }
            if(!preventClose) {
                Close();
            }
        }

        public override void Close() {
            if(AnimationController == null) {
                ForceClose();
                return;
            }
            // The base close is deferred to the callback handed to TriggerExitState.
            AnimationController.TriggerExitState(() => ForceClose());
        }

        /// <summary>
        /// Calls WindowView.Close directly, skipping the animated override above.
        /// </summary>
        void ForceClose() { base.Close(); }

        private void ShowBorder(string styleId) {
            ChangeIconById.ChangeOrDisable(styleId, Border.gameObject);
        }
    }
}
