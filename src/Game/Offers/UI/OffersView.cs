/*
 * Builds a scrolling list of offer cards and reports clicks, purchases and offers coming into
 * view. On show with a changed model it destroys the old placeholders and instantiates one prefab
 * per offer through the template lookup table. It wires each card's events and posts the in-game
 * currencies the offers cost. It then schedules an end-of-frame visibility pass and, two frames
 * later, scrolls to the offer named through ScrollToOffer. While shown, a coroutine refreshes
 * timers every second; hiding stops it and any pending visibility pass. Reported positions are
 * 1-based indices into the placeholder list, which skips offers lacking a prefab, so they can
 * differ from model indices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Core;
using Game.Mail;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class OffersView : View<List<IOffer>>
    {
        /// <summary>
        /// Forwarded from any card's item click, with the item model passed on unchanged.
        /// </summary>
        public event Action<IOfferItem> OfferItemClick;
        /// <summary>
        /// Carries the offer and its 1-based placeholder position.
        /// </summary>
        public event Action<IOffer, int> BuyButtonClick;
        /// <summary>
        /// Carries parallel lists, in the same order: offers that just counted as shown, and their
        /// 1-based placeholder positions.
        /// </summary>
        public event Action<List<IOffer>, List<int>> OffersShown;

        /// <summary>
        /// Resources path of the lookup table loaded in Startup; OnShow needs it loaded to find
        /// card prefabs.
        /// </summary>
        [SerializeField] private string _configPath = "UI/Offers/OfferViewOriginalLookUpTable";
        [SerializeField] private RectTransform _viewsMountingPoint;
        [SerializeField] private RectTransform _viewport;
        [SerializeField] private ScrollRect _scrollRect;

        /// <summary>
        /// Card placeholders in display order; an index here plus one is the position reported in
        /// events.
        /// </summary>
        private readonly List<OfferViewPlaceholder> _placeholders = new List<OfferViewPlaceholder>();

        /// <summary>
        /// Pending end-of-frame visibility pass, or null; it doubles as the "already scheduled"
        /// flag for ScheduleVisibleOfferMarking and OnScroll.
        /// </summary>
        private Coroutine _coroutine;
        private Coroutine _timersUpdatingCoroutine;
        private ViewOriginalLookUpTable _config;

        /// <summary>
        /// Id set by ScrollToOffer(string); it is matched against offers only when OnShow rebuilds
        /// the list.
        /// </summary>
        private string _offerToShowOnStart;
        /// <summary>
        /// Placeholder index to scroll to; reset to 0 on each rebuild, so an id that matches no
        /// offer scrolls to the start.
        /// </summary>
        private int _offerToShowIndex;

        /// <summary>
        /// Only records the id; the scroll happens after the next rebuild in OnShow, so calling
        /// this once the list is built has no effect until the model changes.
        /// </summary>
        public void ScrollToOffer(string offerId)
        {
            _offerToShowOnStart = offerId;
        }
        
        public void SetBuyButtonState(bool locked)
        {
            for (var i = 0; i < _placeholders.Count; ++i)
            {
                _placeholders[i].OfferView.SetBuyButtonState(locked);
            }
        }
        
        /// <summary>
        /// Skips the immediate pass while an end-of-frame pass is pending, since that pass will
        /// evaluate the same placeholders anyway.
        /// </summary>
        public void OnScroll()
        {
            if (_coroutine != null) return;
            
            UpdateOfferViewsVisibilityState();
        }

        private void OnOfferItemClick(IOfferItem model)
        {
            OfferItemClick.SafeInvoke(model);
        }

        private void OnBuyButtonClick(OfferView sender, IOffer model)
        {
            // FindIndex gives -1 when sender is not a placeholder, making the index 0; the first
            // card gives 1.
            var index = _placeholders.FindIndex(p => p.OfferView == sender) + 1;
            BuyButtonClick.SafeInvoke(model, index);
        }

        /// <summary>
        /// Decides whether one placeholder's visibility update counts as a new showing.
        /// prevVisibilityState is captured before UpdateVisibilityState runs. Read offers count
        /// when the state before the update was NotVisible; unread offers count whenever the state
        /// after it is Visible. Invalidated offers never count.
        /// </summary>
        private void OnOfferViewVisibilityStateChanged(
            OfferViewPlaceholder placeholder,
            ViewVisibilityState prevVisibilityState,
            List<OfferView> shownViews
        )
        {
            var view = placeholder.OfferView;
            if (view.Offer.State == OfferState.Invalidated) return;
            
            var offer = view.Offer;
            var shown =
                offer.Read && prevVisibilityState == ViewVisibilityState.NotVisible ||
                !offer.Read && placeholder.VisibilityState == ViewVisibilityState.Visible;
            if (shown)
            {
                shownViews.Add(view);
            }
        }

        /// <summary>
        /// Loads the lookup table once per component life; Cleanup drops the reference.
        /// </summary>
        protected override void Startup()
        {
            base.Startup();
            _config = Resources.Load<ViewOriginalLookUpTable>(_configPath);
        }

        protected override void Cleanup()
        {
            _config = null;
            base.Cleanup();
        }

        protected override void OnShow()
        {
            base.OnShow();

            // Without a model change only the timer loop is restarted, and the existing cards are
            // kept.
            if (ModelChanged)
            {
                // A set, so a currency shared by several offers is posted once.
                var requiredCurrencies = new HashSet<Price.CurrencyType>();
                var count = _placeholders.Count;
                for (var i = 0; i < count; ++i)
                {
                    var offerView = _placeholders[i].OfferView;
                    // from old offerviews
                    offerView.OfferItemClick -= OnOfferItemClick;
                    offerView.BuyButtonClick -= OnBuyButtonClick;
                    Destroy(_placeholders[i].gameObject);
                }
                _placeholders.Clear();
                // Reset so an index from the previous list cannot point past the end of the new
                // one.
                _offerToShowIndex = 0;

                if (_model != null)
                {
                    var modelCount = _model.Count;
                    for (var i = 0; i < modelCount; ++i)
                    {
                        var offer = _model[i];
                        
                        var template = offer.Template; 
                        var original = _config.GetOriginal(template);
                        // Offers whose template has no entry, or whose prefab lacks an
                        // OfferViewPlaceholder, get no card and no position.
                        if (original == null) continue;
                        
                        var view = ViewFactory.CreateView<OfferViewPlaceholder>(original, _viewsMountingPoint);
                        if (view == null) continue;
                        
                        // building required currency list
                        if (offer.PurchaseModel == OfferPurchaseModel.ByInGameCurrency)
                        {
                            // A price that is not InGameCurrency adds nothing to the set.
                            var inGameCurrency = offer.RealPrice as InGameCurrency;
                            if (inGameCurrency != null)
                            {
                                var currency = Price.CurrencyTypeByString(inGameCurrency.Type);
                                requiredCurrencies.Add(currency);
                            }
                        }
                        
                        var newView = view.OfferView;
                        newView.OfferItemClick += OnOfferItemClick;
                        newView.BuyButtonClick += OnBuyButtonClick;
                        newView.SetModel(offer);
                        _placeholders.Add(view);
                        
                        if (offer.Id == _offerToShowOnStart)
                        {
                            // Stores the placeholder index, which ScrollToOffer uses.
                            _offerToShowIndex = _placeholders.Count - 1;
                        }
                    }
                                
                    // Posted on every rebuild with a non-null model, even when the set is empty.
                    MailMessenger.AddMessageToInbox(new OptionalResourceMailMessage(requiredCurrencies));
                    
                    // Both the visibility pass and the scroll are deferred rather than run now,
                    // right after the new placeholders were instantiated.
                    ScheduleVisibleOfferMarking();
                    StartCoroutine(WaitForPlaceholdersToBuild());
                }
            }

            // Runs on every show; LaunchTimerUpdating ignores the call while the loop is already
            // running.
            LaunchTimerUpdating();
        }

        protected override void OnHide()
        {
            // Cancelled so a pass scheduled before hiding does not report offers as shown after
            // the view is hidden.
            CancelScheduledVisibleOfferMarking();

            FinishTimerUpdating();

            base.OnHide();
        }

        /// <summary>
        /// Maps _offerToShowIndex to a horizontal normalized position and keeps the vertical one.
        /// The first card maps to 0 and the last to 1. A middle card uses the x of index 2 of its
        /// world corners, measured from the mounting point's bottom-left x and divided by the
        /// mounting point's width. For example, a mounting point spanning x 0..2000 and a card
        /// corner at x 500 give 0.25. With a single card, index 0 wins and gives 0.
        /// </summary>
        private void ScrollToOffer()
        {
            if (_scrollRect == null) return;
            float normalizedPosition;

            if (_offerToShowIndex == 0)
            {
                normalizedPosition = 0;
            }
            else if (_offerToShowIndex == _placeholders.Count - 1)
            {
                normalizedPosition = 1;
            }
            else
            {
                var corners = _placeholders[_offerToShowIndex].GetWorldCorners();
                var viewportCorners = new Vector3[4];
                _viewsMountingPoint.GetWorldCorners(viewportCorners);

                var left = corners[2].x - viewportCorners[0].x;
                var width = viewportCorners[2].x - viewportCorners[0].x;
                normalizedPosition = left / width;
            }

            _scrollRect.normalizedPosition = new Vector2(
                normalizedPosition,
                _scrollRect.normalizedPosition.y
            );
        }

        /// <summary>
        /// Schedules one visibility pass at end of frame through the application coroutine runner;
        /// calls made before it runs are ignored. The callback clears _coroutine first, so OnScroll
        /// and later scheduling work again.
        /// </summary>
        private void ScheduleVisibleOfferMarking()
        {
            if (_coroutine != null) return;

            _coroutine = ApplicationContext.CoroutineRunner.ExecuteAtEndOfFrame(() =>
            {
                _coroutine = null;
                UpdateOfferViewsVisibilityState();

                return;
            });
        }

        /// <summary>
        /// Stops the pending pass through the same runner that started it.
        /// </summary>
        private void CancelScheduledVisibleOfferMarking()
        {
            if (_coroutine == null) return;

            ApplicationContext.CoroutineRunner.Stop(_coroutine);
            _coroutine = null;
        }

        /// <summary>
        /// Builds the viewport's world rect from its bottom-left and top-right corners and updates
        /// each placeholder against it, capturing each state first. It collects the cards that
        /// count as newly shown and raises OffersShown once with all of them; nothing is raised if
        /// none qualify.
        /// </summary>
        private void UpdateOfferViewsVisibilityState()
        {
            var corners = new Vector3[4];
            _viewport.GetWorldCorners(corners);
            var viewportRect = new Rect(corners[0], corners[2] - corners[0]);
            var shownViews = new List<OfferView>();
            var count = _placeholders.Count;
            for (var i = 0; i < count; ++i)
            {
                var state = _placeholders[i].VisibilityState;
                _placeholders[i].UpdateVisibilityState(
                    viewportRect,
                    p => OnOfferViewVisibilityStateChanged(p, state, shownViews)
                );
            }

            var shownCount = shownViews.Count;
            if (shownCount > 0)
            {
                var offers = new List<IOffer>();
                var positions = new List<int>();
                //external index of offers starts from 1
                for (var i = 0; i < shownViews.Count; ++i)
                {
                    var view = shownViews[i];
                    offers.Add(view.Offer);
                    positions.Add(_placeholders.FindIndex(p => p.OfferView == view) + 1);
                }

                OffersShown.SafeInvoke(offers, positions);
            }
        }

        /// <summary>
        /// Placeholders in the NotVisible state are skipped; every other state gets a timer update.
        /// </summary>
        private void UpdateTimers()
        {
            var count = _placeholders.Count;
            for (var i = 0; i < count; ++i)
            {
                var placeholder = _placeholders[i];
                if(placeholder.VisibilityState == ViewVisibilityState.NotVisible) continue;
                placeholder.OfferView.UpdateTimer();
            }
        }

        private void LaunchTimerUpdating()
        {
            if (_timersUpdatingCoroutine != null) return;
            // One-second period.
            _timersUpdatingCoroutine = StartCoroutine(TimersUpdating(1f));
        }

        private void FinishTimerUpdating()
        {
            if (_timersUpdatingCoroutine == null) return;
            StopCoroutine(_timersUpdatingCoroutine);
            _timersUpdatingCoroutine = null;
        }
        
        /// <summary>
        /// Loops until FinishTimerUpdating stops it; the WaitForSeconds object is created once and
        /// reused on each tick. It updates before the first wait, so timers refresh right away on
        /// show.
        /// </summary>
        private IEnumerator TimersUpdating(float period = 1.0f)
        {
            var waitForSeconds = new WaitForSeconds(period);
            while (true)
            {
                UpdateTimers();
                yield return waitForSeconds;
            }
        }
        
        /// <summary>
        /// Scrolls only after two frames have passed, so the placeholder rects read by
        /// ScrollToOffer belong to the newly built cards.
        /// </summary>
        private IEnumerator WaitForPlaceholdersToBuild()
        {
            yield return null;
            
            // skip one frame for correct build
            yield return null;
            
            ScrollToOffer();
        }
    }
}
