/*
 * Modal window that shows a server-defined popup's offers and runs one purchase from it at a time.
 * Create loads the prefab, binds the Popup model, raises its ShownCount and registers a close
 * callback that lowers it and marks the popup read; Start then fills the offers list and the
 * title, description and banner delegates. OffersView events are handled while the window is
 * enabled: item clicks open info popups, and a buy click starts a purchase that locks the close
 * button and buy buttons until Finished fires. Shown offers are reported as read with analytics,
 * and once the window is shown it mails the set of in-game currencies its offers are priced in.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Offer;
using Game.Core;
using Game.Mail;
using GameUI;
using GameUI.Tools.StringViewDelegates;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class OffersPopup : GameUI.Window
    {
        /// <summary>
        /// Analytics source tag for offers seen or bought from this popup.
        /// </summary>
        private const string Source = "popup";

        [SerializeField]
        private OffersView _offersView;

        [SerializeField]
        private GameUI.Tools.StringViewDelegates.StringViewDelegate[] _titleViewDelegates;

        [SerializeField]
        private GameUI.Tools.StringViewDelegates.StringViewDelegate[] _descriptionViewDelegates;

        [SerializeField]
        private GameUI.Tools.StringViewDelegates.StringViewDelegate[] _headerBannerViewDelegates;

        [SerializeField]
        private GameUI.Tools.StringViewDelegates.StringViewDelegate[] _mainBannerViewDelegates;

        [SerializeField]
        private Button _closeButton;

        /// <summary>
        /// Purchase in progress, or null; while it is set, Close and info popups are blocked.
        /// </summary>
        private IPurchase _purchase;
        private Popup _model;

        public static OffersPopup Create(string path, Popup model)
        {
            var original = Resources.Load(path);
            // Returns null when the resource path has no asset.
            return original != null ? Create(original, model) : null;
        }

        public static OffersPopup Create(Object original, Popup model)
        {
            var result = ViewFactory.CreateView<OffersPopup>(original);
            if (result != null)
            {
                result._model = model;
                // ShownCount stays raised while the popup exists; OffersPopupPresenter only opens
                // popups with ShownCount 0, so the same popup is not opened twice.
                result._model.ShownCount++;
                // The callback passed to Bind undoes the count and marks this popup's id read
                // through the offer manager.
                result.Bind(null, null, null, () =>{
                    result._model.ShownCount--;
                    MenuContext.OfferManager.MarkPopupAsRead(new HashSet<string>() { result._model.Id });
                });
            }
            return result;
        }

        public override void Start()
        {
            base.Start();
            // Start reads _model, so Create must have set it before the window starts.
            _offersView.SetModel(_model.Offers);
            _titleViewDelegates.SetString(_model.Title);
            _descriptionViewDelegates.SetString(_model.Description);
            _headerBannerViewDelegates.SetString(_model.HeaderBannerId);
            _mainBannerViewDelegates.SetString(_model.MainBannerId);

            UISoundsController.instance.PlaySound(UISounds.PromoPopupShow);
        }

        public override void OnStateUpdateToShown()
        {
            // Collects each distinct currency type needed by offers bought with in-game currency;
            // the set drops duplicates, and prices that are not InGameCurrency are skipped.
            var required = new HashSet<Price.CurrencyType>();
            for (var index = 0; index < _model.Offers.Count; index++)
            {
                var o = _model.Offers[index];
                if (o.PurchaseModel == OfferPurchaseModel.ByInGameCurrency)
                {
                    var igc = o.RealPrice as InGameCurrency;
                    if (igc != null)
                    {
                        var c = Price.CurrencyTypeByString(igc.Type);
                        required.Add(c);
                    }
                }
            }

            // Sent when the window reaches the shown state, even with an empty set.
            MailMessenger.AddMessageToInbox(new OptionalResourceMailMessage(required));
        }

        private void OnEnable()
        {
            // Attached while enabled and removed in OnDisable, so a disabled popup ignores view
            // events.
            _offersView.OfferItemClick += OfferItemClick;
            _offersView.BuyButtonClick += BuyButtonClick;
            _offersView.OffersShown += OffersShown;
        }

        private void OnDisable()
        {
            _offersView.OfferItemClick -= OfferItemClick;
            _offersView.BuyButtonClick -= BuyButtonClick;
            _offersView.OffersShown -= OffersShown;
        }

        public override void OnDestroy()
        {
            if (_purchase != null)
            {
                // Detaches from a purchase still running when the window is destroyed.
                _purchase.Finished -= OnPurchaseFinished;
            }

            base.OnDestroy();
        }

        private void LaunchPurchase(IOffer offer, OfferAnalytics analytics)
        {
            // If PurchaseOffer returns null, nothing locks and _purchase stays null.
            _purchase = MenuContext.OfferManager.PurchaseOffer(offer, analytics);
            if (_purchase != null)
            {
                SetPopupState(true);
                _purchase.Finished += OnPurchaseFinished;
            }
        }

        private void SetPopupState(bool locked)
        {
            // The close button and all buy buttons lock and unlock together.
            _closeButton.interactable = !locked;
            _offersView.SetBuyButtonState(locked);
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

        private OfferAnalytics MakeAnalyticsInfo(IOffer offer, int position, string popupId)
        {
            // The discount fraction is stored as a rounded percentage: 0.237 gives 23.7 and then
            // 24.
            return new OfferAnalytics
            {
                discount = (int)Mathf.Round(100*offer.Discount),
                feedPosition = position,
                popupId = popupId,
                source = Source,
            };
        }

        // event handlers

        private void OfferItemClick(IOfferItem model)
        {
            if (_purchase != null)
                return; // can't see info popup due to payment is active

            // Other item types show nothing.
            switch (model.ItemType)
            {
                case OfferItemType.Equip:
                    ShowInfoPopup((EquipOfferItem)model);
                    break;

                case OfferItemType.Mech:
                    ShowInfoPopup((MechOfferItem)model);
                    break;
            }
        }

        private void BuyButtonClick(IOffer model, int position)
        {
            // The position comes from the OffersView event and the popup id from the bound model.
            LaunchPurchase(model, MakeAnalyticsInfo(model, position, _model.Id));
        }

        private void OffersShown(List<IOffer> offers, List<int> positions)
        {
            var analyticsInfo = new Dictionary<string, OfferAnalytics>();
            for (var index = 0; index < offers.Count; ++index)
            {
                var offer = offers[index];
                // Offers sharing an id keep the last entry written.
                analyticsInfo[offer.Id] = MakeAnalyticsInfo(offer, positions[index], _model.Id);
            }

            MenuContext.OfferManager.MarkOffersAsRead(analyticsInfo);
        }

        private void OnPurchaseFinished(IPurchase offer, PurchaseResult result, BattleMechs.Client.Message.VerifyPurchaseResponse vpr)
        {
            // Unsubscribes and clears the purchase before unlocking, so a new purchase can start
            // afterwards.
            _purchase.Finished -= OnPurchaseFinished;
            _purchase = null;
            SetPopupState(false);
        }

        public override void Close()
        {
            if (_purchase != null)
                return; // can't close due to single purchase is active for popup

            base.Close();
        }
    }
}
