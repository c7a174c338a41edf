/*
 * Abstract news slide that keeps a serialized background fitted to the slide's size. Awake hooks
 * OnSlideResize into the required resize tracker and sizes the background once; OnDestroy unhooks
 * it. OnClick raises onClick with the current News item's id, url and creation time. SetText puts
 * localized text for a key into a label, skipping a missing label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Inbox.UI
{
    [RequireComponent(typeof(NewsSlideResizeTracker))]
    public abstract class NewsSlide : NewsView
    {
        [SerializeField] private NewsSlideBackground _background;

        public event System.Action<string, string, long> onClick;

        protected static void SetText(Text label, string key)
        {
            if (label != null)
            {
                label.text = Localization.Localization.GetText(key, true);
            }
        }

        protected virtual void Awake()
        {
            NewsSlideResizeTracker tracker = gameObject.GetComponent<NewsSlideResizeTracker>();
            // Delegate.Combine adds this handler next to any handlers already on the tracker
            // instead of replacing them.
            tracker.onResize = (System.Action)System.Delegate.Combine(tracker.onResize, new System.Action(OnSlideResize));

            ResizeBackground();
        }

        protected virtual void OnDestroy()
        {
            NewsSlideResizeTracker tracker = gameObject.GetComponent<NewsSlideResizeTracker>();
            // Delegate.Remove matches by target and method, so a newly built delegate removes the
            // one added in Awake.
            tracker.onResize = (System.Action)System.Delegate.Remove(tracker.onResize, new System.Action(OnSlideResize));
        }

        public void SetBackground(Sprite sprite)
        {
            _background.SetSprite(sprite);
        }

        private void ResizeBackground()
        {
            if (_background != null)
            {
                _background.Resize();
            }
        }

        protected virtual void OnSlideResize()
        {
            ResizeBackground();
        }

        public virtual void OnClick()
        {
            if (onClick != null)
            {
                onClick.Invoke(News.Id, News.Url, News.CreatedAt);
            }
        }
    }
}
