/*
 * Start-of-festival popup that shows the start bonus, the logo, the info button, an OK or
 * go-to-event button and an optional countdown. OnShow calls the base first because each setup
 * step reads festival and happening data resolved there. Closing records the notification's
 * transaction, or just removes it from the inbox, before the base close runs.
 */
using Game.Inbox;
using System.Collections;
using Game.Core;
using Game.Localization;
using GameUI;
using Solvovel.App.Utils;
using Solvovel.App.Components;
using Solvovel.App.Utils.DisposableManagement;
using UnityEngine;
using UnityEngine.UI;
using Solvovel.App.Components.Links.Common;

namespace GameUI
{
    public class FestivalStartPopup : FestivalInfoPopup<FestivalPopupStartNotification>
    {
        [Header("Common Fields")]
        [SerializeField]
        private Transform _startBonusRoot;

        /// <summary>
        /// Created on the first show and reused on later shows.
        /// </summary>
        private CurrencyItemRenderer _startBonus;

        [SerializeField]
        private Text _okButtonText;

        [Header("Timer")]
        [SerializeField]
        private GameObject _timerContainer;

        [SerializeField]
        private Text _timer;

        protected override string AnalyticsTag
        {
            get { return "start"; }
        }

        public override void OnShow()
        {
            base.OnShow();
            UpdateBonus();
            SetupLogo();
            ShowInfoButton();
            SetupOkButton();
            TrySetTimer();
        }

        public override void OnHide()
        {
            // Releases what was tied to this popup with DisposeWith, including the timer
            // coroutine.
            this.DisposeBy();
            base.OnHide();
        }

        public override void Close()
        {
            // Runs on every close path, including the timer running out.
            RegisterTransaction();
            base.Close();
        }

        private void TrySetTimer()
        {
            if (_festivalInfo == null)
            {
                return;
            }
            // The timer container follows the festival's Timer setting; without festival info it
            // keeps its prefab state.
            _timerContainer.SetActive(_festivalInfo.Settings.Timer);
            if (_festivalInfo.Settings.Timer)
            {
                StartCoroutine(UpdateTimer()).AsDisposable(this).DisposeWith(this);
            }
        }

        private IEnumerator UpdateTimer()
        {
            // Updates once a second while time remains, then closes the popup when it reaches zero
            // or below.
            while (Model.TimeLeft() > 0)
            {
                _timer.text = UIUtils.GetStringForSeconds(Model.TimeLeft());
                yield return new WaitForSeconds(1.0f);
            }
            Close();
        }

        private void UpdateBonus()
        {
            var bonus = Model.StartBonus;
            _startBonus = _startBonus ?? (CurrencyItemRenderer)new CurrencyItemRenderer().SetRoot(_startBonusRoot);
            // The renderer is active only for a non-void bonus.
            _startBonus.ActivateState(!bonus.IsVoid, bonus);
        }

        private void RegisterTransaction()
        {
            // Without a model or valid transaction info the notification is only removed from the
            // inbox.
            if (Model == null || !Model.CorrectTransactionInfo)
            {
                RemoveFromInbox();
                return;
            }
            MenuContext.RetargetingBonusNotificationService.RegisterTransactionAndRemoveInbox(
                Model.ProfileServerInboxId, Model.Payload, Model.Signature, Model.Id);
        }

        private void SetupOkButton()
        {
            // An active happening turns the button into a go-to-event button; otherwise it shows
            // the OK text.
            var textKey = HasHappening 
                ? GoButtonTextKey 
                : OkButtonTextKey;
            _okButtonText.text = Localization.GetText(textKey);
        }
    }
}
