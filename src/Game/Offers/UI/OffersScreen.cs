/*
 * Offers feed screen that binds OffersView to the offers the manager picks for showing, opens item
 * info popups and runs one purchase at a time. Shown offers are collected with analytics and
 * flushed to the offer manager five seconds after the latest report, or at once when the screen
 * hides. A running purchase locks the back button and buy buttons and blocks back navigation until
 * its Finished event clears it. View handlers are attached in OnShowActions and removed in
 * OnHideActions.
 */
using System.Collections;
using System.Collections.Generic;
using BattleMechs.Client.Message.Offer;
using Game.Core;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class OffersScreen : UIScreen
    {
        /// <summary>
        /// Analytics source tag for offers seen or bought on this screen.
        /// </summary>
        private const string Source = "feed";

        /// <summary>
        /// Payload key whose value is the id of the offer to scroll to on show.
        /// </summary>
        public const string ScrollToElementPayloadKey = "SelectedOfferID";

        [SerializeField]
        private OffersView _view;

        [SerializeField]
        private Button _backButton;

        private IPurchase _purchase;
        private Coroutine _coroutine;

        /// <summary>
        /// Pending read marks keyed by offer id, filled by OnOffersShown and emptied by each flush.
        /// </summary>
        private readonly Dictionary<string, OfferAnalytics> _offersToMarkAsRead = new Dictionary<string, OfferAnalytics>();

        private void LaunchPurchase(IOffer offer, OfferAnalytics analytics)
        {
            // Only one purchase runs at a time; buy clicks during a purchase are ignored.
            if (_purchase != null)
                return;
            
            _purchase = MenuContext.OfferManager.PurchaseOffer(offer, analytics);
            if (_purchase != null)
            {
                SetScreenState(true);
                _purchase.Finished += OnPurchaseFinished;
            }
        }

        private void SetScreenState(bool locked)
        {
            _backButton.interactable = !locked;
            _view.SetBuyButtonState(locked);
        }

        private void ShowInfoPopup(EquipOfferItem offerItem)
        {
            ShowInfoPopup(offerItem.Name, offerItem.Description);
        }

        private void ShowInfoPopup(MechOfferItem offerItem)
        {
            ShowInfoPopup(offerItem.Name, offerItem.Description);
        }

        private void ShowInfoPopup(string caption, string text)
        {
            var parameters = new UniversalPopupParameters
            {
                DialogType = UniversalPopupParameters.PopupType.DialogWithoutResources,
                MainText = text,
                CaptionText = caption,
                HideButton = true
            };

            UniversalPopup.Create(parameters);
        }

        private OfferAnalytics MakeAnalyticsInfo(IOffer offer, int position)
        {
            // Feed entries carry no popup id; the discount is a rounded percent, so 0.25 gives 25.
            return new OfferAnalytics
            {
                discount = (int)Mathf.Round(100*offer.Discount),
                feedPosition = position,
                popupId = null,
                source = Source,
            };
        }

        private void MarkOffersAsRead()
        {
            MenuContext.OfferManager.MarkOffersAsRead(_offersToMarkAsRead);
            // Cleared after handing off, so the next batch starts empty.
            _offersToMarkAsRead.Clear();
        }

        private void ScheduleOffersMarking()
        {
            // Restarting makes the delay a debounce: each new report pushes the flush back by the
            // full delay.
            CancelScheduledOffersMarking();
            _coroutine = StartCoroutine(MarkOffersAsReadCoroutine());
        }

        private void CancelScheduledOffersMarking()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        private void OnOfferItemClick(IOfferItem model)
        {
            switch (model.ItemType)
            {
                case OfferItemType.Equip:
                    ShowInfoPopup((EquipOfferItem) model);
                    break;
                case OfferItemType.Mech:
                    ShowInfoPopup((MechOfferItem) model);
                    break;
            }
        }

        private void OnBuyButtonClick(IOffer model, int position)
        {
            LaunchPurchase(model, MakeAnalyticsInfo(model, position));
        }

        private void OnOffersShown(List<IOffer> offers, List<int> positions)
        {
            for (var index = 0; index < offers.Count; ++index)
            {
                var offer = offers[index];
                var id = offer.Id;
                // The first report of an offer keeps its feed position; later reports before the
                // flush are ignored.
                if (_offersToMarkAsRead.ContainsKey(id)) continue;
                _offersToMarkAsRead[id] = MakeAnalyticsInfo(offer, positions[index]);
            }

            ScheduleOffersMarking();
        }

        private void OnPurchaseFinished(IPurchase purchase, PurchaseResult result, BattleMechs.Client.Message.VerifyPurchaseResponse vpr)
        {
            // Unsubscribes and clears before unlocking, so the next buy click can start a
            // purchase.
            _purchase.Finished -= OnPurchaseFinished;
            _purchase = null;
            SetScreenState(false);
        }

        protected override void OnShowActions()
        {
            base.OnShowActions();

            string target;
            const string key = ScrollToElementPayloadKey;
            if (Payload != null && Payload.TryGetValue(key, out target))
            {
                _view.ScrollToOffer(target);
            }

            _view.OfferItemClick += OnOfferItemClick;
            _view.BuyButtonClick += OnBuyButtonClick;
            _view.OffersShown += OnOffersShown;
            // Handlers are attached before SetModel, so any event the view raises while binding
            // reaches them.
            _view.SetModel(MenuContext.OfferManager.FindOffersToShow());
        }

        protected override void OnHideActions()
        {
            _view.OfferItemClick -= OnOfferItemClick;
            _view.BuyButtonClick -= OnBuyButtonClick;
            _view.OffersShown -= OnOffersShown;
            // Pending marks are flushed now instead of after the delay; the flush is skipped when
            // no offer manager exists.
            CancelScheduledOffersMarking();
            if (MenuContext.OfferManager != null)
            {
                MarkOffersAsRead();
            }

            base.OnHideActions();
        }

        protected override void OnDestroy()
        {
            if (_purchase != null)
            {
                _purchase.Finished -= OnPurchaseFinished;
            }

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // Back navigation is ignored while a purchase is running.
            if (_purchase != null)
                return;

            base.OnBackPressed();
        }

        // coroutines
        private IEnumerator MarkOffersAsReadCoroutine(float delayInSeconds = 5.0f)
        {
            // Waits five seconds by default; ScheduleOffersMarking relies on that default.
            yield return new WaitForSeconds(delayInSeconds);
            // Cleared before flushing so a later cancel does not try to stop a finished coroutine.
            _coroutine = null;
            MarkOffersAsRead();
        }
    }
}
