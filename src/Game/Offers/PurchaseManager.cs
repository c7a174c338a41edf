/*
 * Runs purchases one at a time. Execute queues a purchase, and NextIfPossible launches the head of
 * the queue when nothing is running, after subscribing to its Finished event. When a purchase
 * finishes, the manager unsubscribes, reacts to the result with a popup, screen or signal, and
 * posts OfferPurchaseFinished to the mail inbox. Success and unlisted results start the next
 * purchase at once, while the failure dialogs start it when they are hidden. After a
 * NotEnoughMoney result the queue resumes only at the next Execute call.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Offers.UI;
using GameUI;
using Scripts.Utils;
using UnityEngine;

namespace Game.Offers
{
    public class PurchaseManager : Service
    {
        /// <summary>
        /// Purchase currently running; null means the next queued one may start.
        /// </summary>
        private IPurchase _currentPurchase;
        private readonly LinkedList<IPurchase> _purchases = new LinkedList<IPurchase>();

        private const string PurchaseConfirmationPopap = "UI/Offers/OfferPurchaseConfirmationPopup";
        private const string KeyPurchaseFail = "feature/offer/fail";
        private const string KeyPurchaseValidationFail = "error/purchase_profile_server_unavailable";

        public PurchaseManager()
        {}

        public override void Begin()
        {}

        public override void End()
        {
            // Clearing the queue first stops the NextIfPossible inside CancelCurrent from
            // launching another purchase during shutdown.
            _purchases.Clear();
            CancelCurrent();
        }

        public void Execute(IPurchase purchase)
        {
            _purchases.AddLast(purchase);
            NextIfPossible();
        }

        private void CancelCurrent()
        {
            if (_currentPurchase != null)
            {
                _currentPurchase.Cancel();
                _currentPurchase = null;
            }
            NextIfPossible();
        }

        private void NextIfPossible()
        {
            if (_currentPurchase == null && _purchases.First != null)
            {
                // The purchase leaves the queue and is subscribed to before Launch, so one that
                // finishes synchronously inside Launch is still handled.
                _currentPurchase = _purchases.First.Value;
                _purchases.RemoveFirst();

                _currentPurchase.Finished += OnPurchaseFinished;
                _currentPurchase.Launch();
            }
        }

        private void OnPurchaseFinished(IPurchase purchase, PurchaseResult purchaseResult, VerifyPurchaseResponse vpr)
        {
            // Cleared before handling the result, so the NextIfPossible calls below and in the
            // popup hide actions can start the next purchase.
            _currentPurchase.Finished -= OnPurchaseFinished;
            _currentPurchase = null;

            switch (purchaseResult)
            {
                case PurchaseResult.ValidationFailure:
                    OpenPurchaseValidationFailPopup();
                    break;
                case PurchaseResult.NotEnoughMoney:
                    // This path never calls NextIfPossible; queued purchases wait for the next
                    // Execute.
                    OpenPurchaseNotEnoughMoney(purchase);
                    break;
                case PurchaseResult.Unknown:
                case PurchaseResult.Timeout:
                case PurchaseResult.ServerError:
                case PurchaseResult.PurchasesLimitExceeded:
                case PurchaseResult.ProductNotFound:
                    OpenPurchaseFailPopup();
                    break;
                case PurchaseResult.Success:
                    OnPurchaseSuccess(purchase, vpr);
                    // The next purchase starts without waiting for the confirmation popup to
                    // close.
                    OpenPurchaseConfirmationPopup(purchase);
                    NextIfPossible();
                    break;
                default:
                    NextIfPossible();
                    break;
            }

            // Posted for every result, after the UI reaction.
            MailMessenger.AddMessageToInbox(new OfferPurchaseFinished(purchase, purchaseResult));
        }

        private void OnPurchaseSuccess(IPurchase purchase, VerifyPurchaseResponse vpr)
        {
            // The verify response is applied to MoneyController for every successful purchase
            // except real-money offer purchases.
            if (purchase is OfferPurchaseByReal)
            {
                return;
            }

            ApplicationContext.MoneyController.Apply(vpr);
        }

        private void OpenPurchaseConfirmationPopup(IPurchase purchase)
        {
            IOfferPurchase offerPurchase = purchase as IOfferPurchase;
            // Only offer purchases get a confirmation popup.
            if (offerPurchase == null)
            {
                return;
            }

            OfferPurchaseConfirmationPopup.Create(PurchaseConfirmationPopap, offerPurchase.Offer, null);
        }

        private void OpenPurchaseFailPopup()
        {
            // OnHideAction resumes the queue when the dialog closes.
            var parameters = new UniversalPopupParameters
            {
                DialogType = UniversalPopupParameters.PopupType.Dialog,
                MainText = Localization.Localization.GetText(KeyPurchaseFail),
                HideButton = true,
                OnHideAction = NextIfPossible
            };

            UniversalPopup.Create(parameters);
        }

        private void OpenPurchaseNotEnoughMoney(IPurchase purchase)
        {
            IOfferPurchase offerPurchase = purchase as IOfferPurchase;

            // Non-offer purchases open the Bank screen instead.
            if (offerPurchase == null)
            {
                //IAP (prime)
                MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Bank);
            }
            else
            {
                ShowOfferNotEnoughMoney(offerPurchase);
            }
        }

        private void ShowOfferNotEnoughMoney(IOfferPurchase offerPurchase)
        {
            IOffer offer = offerPurchase.Offer;

            // Real-money offers get no reaction; in-game-currency offers dispatch a request to buy
            // the currency of their price.
            if (offer.PurchaseModel == OfferPurchaseModel.ByReal)
            {
                return;
            }

            // Assumes that an offer not bought with real money carries an InGameCurrency price.
            InGameCurrency product = (InGameCurrency) offer.RealPrice;
            Price.CurrencyType type = FromOfferCurrencyType(product.Type);
            
            MenuContext.BuyCurrencySignal.Dispatch(type);
        }

        private void OpenPurchaseValidationFailPopup()
        {
            var parameters = new UniversalPopupParameters
            {
                DialogType = UniversalPopupParameters.PopupType.Dialog,
                MainText = Localization.Localization.GetText(KeyPurchaseValidationFail),
                HideButton = true,
                OnHideAction = NextIfPossible
            };

            UniversalPopup.Create(parameters);
        }

        /// <summary>
        /// Exact, case-sensitive match from server currency ids to client currency types, for
        /// example "SILVER" gives SOFT; any other id gives UNDEFINED.
        /// </summary>
        public static Price.CurrencyType FromOfferCurrencyType(string offerCurrencyId)
        {
            switch (offerCurrencyId)
            {
                case "GOLD":
                    return Price.CurrencyType.HARD;
                case "SILVER":
                    return Price.CurrencyType.SOFT;
                case "WP":
                    return Price.CurrencyType.WP;
                case "JULY4_TOKEN":
                    return Price.CurrencyType.JULY4_TOKEN;
                default:
                    return Price.CurrencyType.UNDEFINED;
            }
        }
    }
}
