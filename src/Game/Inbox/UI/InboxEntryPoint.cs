/*
 * Drives the inbox button and its badge, which shows how many news items are currently to be shown
 * for the active language. The count is recomputed when the news manager starts, finishes, updates
 * its collection or changes a news status, and when the player levels up, because news visibility
 * depends on player level. Subscriptions are made in Awake and removed in OnDestroy, so the badge
 * keeps updating while the object is inactive. Clicking opens the inbox screen.
 */
using Game.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using GameUI;

using static Game.Mail.MailMessenger;

namespace Game.Inbox.UI
{
    public class InboxEntryPoint : MonoBehaviour,
        Mail.IMailSubscriber<NewsManagerLaunched>,
        Mail.IMailSubscriber<NewsManagerFinished>,
        Mail.IMailSubscriber<NewsCollectionUpdated>,
        Mail.IMailSubscriber<NewsStatusChanged>
    {
        [SerializeField] private RectTransform _badge;
        [SerializeField] private Text _badgeText;

        /// <summary>
        /// Starts at -1 so the first SetBadge, even with 0, updates the text and hides the badge.
        /// </summary>
        private int _badgeValue = -1;

        #region Unity API

        private void Awake()
        {
            Subscribe<NewsManagerLaunched>(this);
            Subscribe<NewsManagerFinished>(this);
            Subscribe<NewsCollectionUpdated>(this);
            Subscribe<NewsStatusChanged>(this);
            Player.playerLevelUpEvent += UpdateBadge;

            UpdateBadge();
        }

        private void OnDestroy()
        {
            Unsubscribe<NewsManagerLaunched>(this);
            Unsubscribe<NewsManagerFinished>(this);
            Unsubscribe<NewsCollectionUpdated>(this);
            Unsubscribe<NewsStatusChanged>(this);
            Player.playerLevelUpEvent -= UpdateBadge;
        }

        #endregion

        #region Support

        protected NewsManager NewsManager => MenuContext.NewsManager;

        #endregion

        private void SetBadge(int value)
        {
            // Skips text and activity updates when the count has not changed.
            if (_badgeValue != value)
            {
                _badgeValue = value;
                // Passes 11 as the upper limit to UIUtils.GetStringWithUpperLimit for the badge
                // text; the badge is hidden whenever the count is 0 or less.
                _badgeText.text = UIUtils.GetStringWithUpperLimit(_badgeValue, 11);
                _badge.gameObject.SetActive(_badgeValue > 0);
            }
        }

        private void UpdateBadge()
        {
            // Without a news manager the badge count is 0.
            int count = NewsManager != null ? NewsManager.GetNewsToShow(Localization.Localization.Language, true).Count : 0;

            SetBadge(count);
        }

        public void OnClick()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(GameUI.ScreensManager.Screens.Inbox);
        }

        #region Message Handlers

        public void MailReceived(NewsManagerLaunched message)
        {
            UpdateBadge();
        }

        public void MailReceived(NewsManagerFinished message)
        {
            UpdateBadge();
        }

        public void MailReceived(NewsCollectionUpdated message)
        {
            UpdateBadge();
        }

        public void MailReceived(NewsStatusChanged message)
        {
            UpdateBadge();
        }

        #endregion
    }
}
