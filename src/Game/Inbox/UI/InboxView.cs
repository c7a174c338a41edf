/*
 * Runs the inbox screen as a carousel of news slides followed by one extra slide of tiles. The
 * list view, the page switch and the left/right buttons are kept in sync: the list selection moves
 * the switch, the switch moves the list, and arrow buttons move by one slide. When scrolling
 * settles on a new slide, analytics records a show event and a news slide is marked as read. Tile
 * clicks open the support FAQ or a URL configured in the inspector, and news clicks open their own
 * URL. Event handlers are attached in Awake and Start and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using Game.Core;
using Game.Localization;
using Scripts.Utils;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using GameUI;

namespace Game.Inbox.UI
{
    public class InboxView : MonoBehaviour
    {
        [System.Serializable]
        private class Link
        {
            public string tileId = null;
            public string link = null;
        }

        private const string NewsActionClick = "click";
        private const string NewsActionClickTile = "click_{0}";
        private const string NewsActionShow = "show";
        private const string SupportTileId = "support";

        [SerializeField] private NewsListView _newsListView = null;
        [SerializeField] private NewsSwitch _newsSwitch = null;
        [SerializeField] private List<Link> _links = null;
        [SerializeField] private Button _lftButton = null;
        [SerializeField] private Button _rhtButton = null;

        private News _viewedNews;
        /// <summary>
        /// Starts at -1 so the first slide the list stops on always counts as newly viewed.
        /// </summary>
        private int _slideIndex = -1;
        private SlideWithTiles _slideWithTiles = null;

        private Holder _supportLoadingMetaHolder = null;

        #region Unity API

        private void Awake()
        {
            _newsSwitch.onToggleIndexChanged += OnSwitchToggleIndexChanged;

            _newsListView.onSelectedItemChanged += OnNewsListSelectedItemChanged;
            _newsListView.onScrollLaunched += OnScrollLaunched;
            _newsListView.onScrollFinished += OnScrollFinished;
            _newsListView.onFocusFinished += OnStopOnSlide;
        }

        private void Start()
        {
            var news = MenuContext.NewsManager.GetNewsToShow(Localization.Localization.Language);
            // The appended null becomes the last slot, which is turned into the tile slide below,
            // so the carousel always has at least one slide.
            news.Add(null);

            _newsListView.UpdateItems(news);

            var slots = _newsListView.Items;

            // Only the slots before the last hold news, so only they get click handlers.
            for (int i = 0; i < slots.Count - 1; ++i)
            {
                var newsSlide = slots[i].GetView<NewsSlide>();
                if (newsSlide != null)
                {
                    newsSlide.onClick += OnNewsClick;
                }
            }

            var adsOfferSlot = slots[slots.Count - 1];
            adsOfferSlot.SetSlideWithTiles();
            _slideWithTiles = adsOfferSlot.GetView<SlideWithTiles>();
            _slideWithTiles.onTileClick += OnTileClick;

            // The switch gets one toggle per slide, the tile slide included.
            _newsSwitch.SetToggleCount(news.Count);

            // Opens on the important news when its id is set, otherwise on the first slide.
            var importantNewsIndex = !string.IsNullOrEmpty(MenuContext.NewsManager.ImportantNewsId)
                ? news.FindIndex(x => x != null && string.Equals(x.Id, MenuContext.NewsManager.ImportantNewsId))
                : 0;

            _newsSwitch.ToggleIndex = importantNewsIndex;
            // With only the tile slide there is nothing to switch between, so the switch is
            // hidden.
            _newsSwitch.gameObject.SetActive(news.Count > 1);
        }

        private void OnDestroy()
        {
            if (_slideWithTiles != null)
            {
                _slideWithTiles.onTileClick -= OnTileClick;
            }
            var slots = _newsListView.Items;
            for (int i = 0; i < slots.Count - 1; ++i)
            {
                var view = slots[i].GetView<NewsSlide>();
                if (view != null)
                {
                    view.onClick -= OnNewsClick;
                }
            }

            _newsListView.onSelectedItemChanged -= OnNewsListSelectedItemChanged;
            _newsListView.onScrollLaunched -= OnScrollLaunched;
            _newsListView.onScrollFinished -= OnScrollFinished;
            _newsListView.onFocusFinished -= OnStopOnSlide;

            _newsSwitch.onToggleIndexChanged -= OnSwitchToggleIndexChanged;

            _supportLoadingMetaHolder.SafeRelease();
        }

        #endregion

        /// <summary>
        /// Keeps an index within the slot range, e.g. with 4 slots -1 becomes 0 and 4 becomes 3.
        /// </summary>
        private int ClampNewsListIndex(int index)
        {
            return Math.Min(Math.Max(index, 0), _newsListView.Items.Count - 1);
        }

        private void MarkNewsAsRead(News news)
        {
            MenuContext.NewsManager.MarkNewsAsRead(news);
        }

        private void UpdateButtonsVisibility()
        {
            int index = _newsListView.SelectedItemIndex;
            int count = _newsListView.Items.Count;

            // The left arrow is hidden on the first slide and the right arrow on the last.
            _lftButton.gameObject.SetActive(index > 0);
            _rhtButton.gameObject.SetActive(index < count - 1);
        }

        private void OpenUrl(string url)
        {
            Application.OpenURL(url);
        }

        public void OnLftButtonClick()
        {
            // Presses are ignored mid-scroll; at either end the clamped index equals the current
            // one, so nothing moves.
            if (_newsListView.Scrolling)
                return;

            int index = ClampNewsListIndex(_newsListView.SelectedItemIndex - 1);
            if (index != _newsListView.SelectedItemIndex)
                _newsListView.FocusOn(index, true);
        }

        public void OnRhtButtonClick()
        {
            if (_newsListView.Scrolling)
                return;

            int index = ClampNewsListIndex(_newsListView.SelectedItemIndex + 1);
            if (index != _newsListView.SelectedItemIndex)
                _newsListView.FocusOn(index, true);
        }

        #region NewsListView Delegates

        private void OnNewsListSelectedItemChanged()
        {
            int index = _newsListView.SelectedItemIndex;

            if (index < _newsSwitch.ToggleCount)
            {
                // The handler is detached while the switch is set, so this list-driven change does
                // not refocus the list through OnSwitchToggleIndexChanged.
                _newsSwitch.onToggleIndexChanged -= OnSwitchToggleIndexChanged;
                _newsSwitch.ToggleIndex = index;
                _newsSwitch.onToggleIndexChanged += OnSwitchToggleIndexChanged;
            }
        }

        #endregion

        #region NewsSwitch Delegates

        private void OnSwitchToggleIndexChanged(Switch sender, int prevToggleIndex)
        {
            // After a switch-driven jump OnStopOnSlide is called directly, so the arrows and view
            // tracking follow the new slide.
            _newsListView.FocusOn(sender.ToggleIndex, false);
            OnStopOnSlide();
        }

        #endregion

        #region NewsListView Exlusive Delegates

        private void OnScrollLaunched()
        {
            // Switch clicks are ignored while the list is scrolling and re-enabled when scrolling
            // finishes.
            _newsSwitch.ClickTracking = false;
        }

        private void OnScrollFinished()
        {
            _newsSwitch.ClickTracking = true;
        }

        private void OnStopOnSlide()
        {
            int slideIndex = _newsListView.SelectedItemIndex;
            // Acts only when the settled slide differs from the last one, so refocusing the same
            // slide neither logs another show nor marks it read again.
            if (_slideIndex != slideIndex)
            {
                UpdateButtonsVisibility();
                _slideIndex = slideIndex;
                OnNewsViewed(_slideIndex);
            }
        }

        #endregion

        private void OnNewsViewed(int slideIndex)
        {
            // The tile slide is reset every time any slide becomes viewed.
            _slideWithTiles.Reset();

            var slot = _newsListView.Items[slideIndex];
            var slide = slot.GetView<SlideWithTiles>();
            // Slots without a tile view are news slides and report their own id and creation time;
            // the tile slide reports a fixed name with 0.
            if (slide == null)
            {
                AnalyticsUtils.OnNewsAction(NewsActionShow, slot.News.Id, slot.News.CreatedAt);
                MarkNewsAsRead(slot.News);
            }
            else
            {
                AnalyticsUtils.OnNewsAction(NewsActionShow, "standart_window", 0);
            }
        }

        private string MakeClickTileAction(string tileId)
        {
            return string.Format(NewsActionClickTile, tileId);
        }

        private void OnTileClick(string tileId)
        {
            // Every tile click is logged as "click_" plus its tile id before being handled.
            AnalyticsUtils.OnNewsAction(MakeClickTileAction(tileId), "standart_window", 0);

            if (tileId == SupportTileId)
            {
                OnSupportClick();
            }
            else
            {
                // The first link with a matching tile id is opened; tiles without a link do
                // nothing beyond the analytics event.
                var index = _links.FindIndex(pair => pair.tileId == tileId);
                if (index != -1)
                {
                    var link = _links[index].link;
                    OpenUrl(link);
                }
            }
        }

        private void OnSupportClick()
        {
            if(HelpshiftService.IsAvailable())
            {
                // The loading splash is shown only when loading actually started;
                // HideLoadingSplash is passed as the callback that removes it.
                _supportLoadingMetaHolder = MenuContext.HelpshiftService.LoadMetaAndShowFaq(MenuContext.CoreGameUI.HideLoadingSplash);
                if (_supportLoadingMetaHolder != null) {
                    MenuContext.CoreGameUI.ShowLoadingSplash();
                }
            }
            else
            {
                // Without the support service, a fixed web page is opened in the browser instead.
                Application.OpenURL("https://solvovel.helpshift.com/a/war-robots/?p=web");
            }
        }

        private void OnNewsClick(string newsId, string url, long createdAt)
        {
            AnalyticsUtils.OnNewsAction(NewsActionClick, newsId, createdAt);

            // Clicks are logged even when the news has no URL to open.
            if (!string.IsNullOrEmpty(url))
                OpenUrl(url);
        }
    }
}
