/*
 * Renders one offer card and keeps it in sync with its IOffer model while it is shown. OnShow
 * binds the item sub-views and subscribes to the model's StateChanged and PurchaseCountChanged
 * events and to ProductsUpdatedMailMessage. It then refreshes the background, prices, counter, buy
 * button and inaccessibility marker. OnHide removes each of these subscriptions from whatever
 * _model is then set, so the model must stay the same between show and hide. The buy-button lock
 * comes from outside through SetBuyButtonState and is part of every button refresh; item clicks
 * are relayed through OfferItemClick, and the buy button raises BuyButtonClick with this view and
 * its model.
 */
using System;
using System.Collections.Generic;
using Game.Core;
using Game.Localization;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class OfferView : View<IOffer>, IMailSubscriber<ProductsUpdatedMailMessage>
    {
        /// <summary>
        /// Counter text as remaining purchases over the maximum, filled by UpdatePurchaseCounter.
        /// </summary>
        private const string PurchaseCounterFormat = "{0}/{1}";
    
        // View
        [SerializeField]
        private GameObject _timer;
        [SerializeField]
        private Text _timerText;
        [SerializeField]
        private Image _newMarker;
        [SerializeField]
        private Image _frame;
        [SerializeField]
        private PriceView _realPrice = default(PriceView);
        [SerializeField]
        private PriceView _fakePrice = default(PriceView);
        [SerializeField]
        private GameObject _loadingView;
        [SerializeField]
        private GameObject _textBlock;
        [SerializeField]
        private GameObject _inaccessibleMarker;
        [SerializeField]
        private Button _buyButton;
        [SerializeField]
        private GameObject _discountBlock;
        [SerializeField]
        private Text _discount;
        [SerializeField]
        private Text _discountLabel;
        [SerializeField]
        private Text _counter;
        /// <summary>
        /// Item slots filled in order from the model's Items in OnShow; their Click events are
        /// wired once in Startup and removed in Cleanup.
        /// </summary>
        [SerializeField]
        private List<OfferItemCommonView> _views;

        // Templates
        [SerializeField]
        private string _template;
    
        /// <summary>
        /// Set through SetBuyButtonState while a purchase runs; it disables the buy button and
        /// swaps the real price for the loading view.
        /// </summary>
        private bool _buyButtonLocked = false;

        public event Action<IOfferItem> OfferItemClick;
        public event Action<OfferView, IOffer> BuyButtonClick;

        public IOffer Offer { get { return _model; } }

        /// <summary>
        /// The button is refreshed only when the value changes and the view is visible; a hidden
        /// view picks up the new value in OnShow, which always calls UpdateBuyButton.
        /// </summary>
        public void SetBuyButtonState(bool locked)
        {
            if (_buyButtonLocked != locked)
            {
                _buyButtonLocked = locked;

                if (Visible)
                {
                    UpdateBuyButton();
                }
            }
        }

        /// <summary>
        /// Exact string comparison, so a null template matches only a null _template.
        /// </summary>
        public bool IsTemplateSupported(string template)
        {
            return template == _template;
        }

        public void UpdateTimer()
        {
            if (_model == null)
                return;

            // The TTL is divided by 1000 and rounded up, so a TTL of 1500 gives 1.5 and then 2
            // seconds; any remaining fraction counts as a whole second.
            var seconds = (float)Math.Ceiling(_model.GetTtl(ServerTimeUtils.currentServerTime) / 1000f);
            _timerText.text = UIUtils.GetStringForSeconds(seconds);
        }

        #region IMailSubscriber implementations

        /// <summary>
        /// Product updates can change IsReadyToShow, so the button's interactable state is
        /// recomputed; this subscription exists only between OnShow and OnHide.
        /// </summary>
        public void MailReceived(ProductsUpdatedMailMessage message)
        {
            UpdateBuyButton();
        }

        #endregion

        #region View protected properties

        private void UpdateBackground()
        {
            // Frame and new marker are both hidden when no model is bound.
            _frame.gameObject.SetActive(_model != null && _model.HasFrame);
            _newMarker.gameObject.SetActive(_model != null && !_model.Read);
        }

        private void UpdateBuyButton()
        {
            // The button is clickable only with a bound, non-invalidated, unsold, ready offer and
            // no active lock; any failed condition disables it.
            _buyButton.interactable = _model != null
                                   && _model.State != OfferState.Invalidated
                                   && !_buyButtonLocked
                                   && !_model.Sold
                                   && _model.IsReadyToShow();
            
            if (_buyButtonLocked) // You can not use simple "SetActive". Loading animation doesn't work.
            {
                _realPrice.Hide();
            }
            else
            {
                _realPrice.Show();
            }
            
            // The loading view shows exactly while locked, in step with hiding the real price
            // above.
            _loadingView.SetActive(_buyButtonLocked);
        }

        private void UpdatePurchaseCounter()
        {
            // Remaining over maximum: MaxPurchaseCount 5 and PurchaseCount 2 give "3/5".
            _counter.text = _model != null ? 
                string.Format(PurchaseCounterFormat, _model.MaxPurchaseCount - _model.PurchaseCount, _model.MaxPurchaseCount) : string.Empty;
            // Unlimited offers hide the counter even though its text is still formatted.
            _counter.gameObject.SetActive(_model != null && !_model.UnlimitedPurchase);
        }

        private void UpdateAccessibilityMarker()
        {
            // Sold or invalidated offers get the marker; the buy button is disabled in the same
            // cases.
            bool visible = _model != null && (_model.Sold || _model.State == OfferState.Invalidated);
            _inaccessibleMarker.SetActive(visible);
        }

        private void UpdatePrices()
        {
            // With no model, both prices are null and the discount is 0, which hides the discount
            // block.
            var realPrice = _model != null ? _model.RealPrice : null;
            var fakePrice = _model != null ? _model.FakePrice : null;
            var discount = _model != null ? _model.Discount : 0;

            SetPrices(realPrice, fakePrice, discount);
        }


        private void SetPrices(IOfferPrice real, IOfferPrice fake, float discount)
        {
            _realPrice.SetModel(real);
            _fakePrice.SetModel(fake);
            // Needs both a fake price and the model's ShowFakePrice flag; fake is null whenever
            // _model is null, so _model is only dereferenced when bound.
            _textBlock.SetActive(fake != null && _model.ShowFakePrice);
            _discountBlock.SetActive(discount > 0);
            // Percent format multiplies by 100 and rounds to a whole number, so 0.25 shows as
            // "25%".
            _discount.text = string.Format("{0:0%}", discount);
        }

        private void ShowTimer()
        {
            _timer.SetActive(true);
            // Fills the text at once instead of waiting for the next external UpdateTimer call.
            UpdateTimer();
        }

        private void HideTimer()
        {
            _timer.SetActive(false);
        }

        // generic

        protected virtual void OnModelStateChanged(IOffer model)
        {
            // State changes such as invalidation affect only the button and the marker.
            UpdateBuyButton();
            UpdateAccessibilityMarker();
        }

        protected virtual void OnPurchaseCountChanged(IOffer model)
        {
            // A purchase can sell the offer out, so the counter, button and marker are all
            // refreshed.
            UpdatePurchaseCounter();
            UpdateBuyButton();
            UpdateAccessibilityMarker();
        }

        #endregion

        #region Lifecycle protected methods

        protected override void Startup()
        {
            base.Startup();
            // Wired once for the view's lifetime rather than per show; Cleanup removes the same
            // handler before base cleanup.
            for (var index = 0; index < _views.Count; index++)
            {
                _views[index].Click += OnOfferItemClick;
            }
        }

        protected override void Cleanup()
        {
            for (var index = 0; index < _views.Count; index++)
            {
                _views[index].Click -= OnOfferItemClick;
            }
            base.Cleanup();
        }

        protected override void OnShow()
        {
            base.OnShow();
            
            MailMessenger.Subscribe<ProductsUpdatedMailMessage>(this);

            // Item views are rebound only when the model changed since the last show; otherwise
            // they keep their earlier models.
            if (ModelChanged)
            {
                List<IOfferItem> items = null;
                if (_model != null)
                {
                    // An unsupported template leaves items null, which clears every slot below.
                    var unsupported = !IsTemplateSupported(_model.Template);
                    if (!unsupported)
                    {
                        items = _model.Items;
                    }
                }

                for (var index = 0; index < _views.Count; index++)
                {
                    // Slots beyond the item count get null and extra items are not shown; with 3
                    // slots and 2 items the third slot is empty.
                    _views[index].SetModel(items != null && index < items.Count ? items[index] : null);
                }
            }

            if (_model != null)
            {
                // OnHide removes these handlers from the _model it sees, so the model must not be
                // swapped while shown.
                _model.StateChanged += OnModelStateChanged;
                _model.PurchaseCountChanged += OnPurchaseCountChanged;
                ShowTimer();
                // The discount label is localized on each show from the model's DiscountKey.
                _discountLabel.text = Game.Localization.Localization.GetText(_model.DiscountKey, true);
            }

            // Runs even with no model so every element drops to its empty state.
            UpdateBackground();
            UpdatePrices();
            UpdatePurchaseCounter();
            UpdateBuyButton();
            UpdateAccessibilityMarker();
        }

        protected override void OnHide()
        {
            // Unsubscribes before base.OnHide, the mirror of OnShow, which subscribes after
            // base.OnShow.
            MailMessenger.Unsubscribe<ProductsUpdatedMailMessage>(this);

            if (_model != null)
            {
                _model.StateChanged -= OnModelStateChanged;
                _model.PurchaseCountChanged -= OnPurchaseCountChanged;
                HideTimer();
            }
            
            base.OnHide();
        }

        #endregion

        #region Event handlers

        public void OnBuyButtonClick()
        {
            // No event is raised without a model, so listeners always receive a non-null offer.
            if (_model == null)
                return;

            if (BuyButtonClick != null)
                BuyButtonClick(this, _model);
        }

        public void OnOfferItemClick(IOfferItem model)
        {
            // Item clicks are dropped once the offer is sold.
            if (OfferItemClick != null && !_model.Sold)
                OfferItemClick(model);
        }
    }
    #endregion
}
