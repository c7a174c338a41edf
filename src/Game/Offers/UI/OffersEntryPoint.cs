using System;
using System.Collections;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    public class OffersEntryPoint : MonoBehaviour, 
        IMailSubscriber<OfferManagerStateChanged>, 
        IMailSubscriber<OfferCollectionUpdated>, 
        IMailSubscriber<OffersMarkedAsRead>,
        IMailSubscriber<ProductsUpdatedMailMessage>
    {
        [SerializeField]
        private GameObject _badge;
        [SerializeField]
        private GameObject _timer;
        [SerializeField]
        private Text _badgeText;
        [SerializeField]
        private Text _timerText;
    
        private int _badgeValue = -1;
        private IOffer _offer;
        private Coroutine _coroutine;

        // Event Handlers

        public void OnClick()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(GameUI.ScreensManager.Screens.Offers, null);
        }

        //  IMailSubscriber implementation
        public void MailReceived(OfferManagerStateChanged message)
        {
            UpdateBadge();
            UpdateTimer();
        }

        //  IMailSubscriber implementation
        public void MailReceived(OfferCollectionUpdated message)
        {
            UpdateBadge();

            if (_offer != null && _offer.State == OfferState.Invalidated)
                StopTimer();
        }

        //  IMailSubscriber implementation
        public void MailReceived(OffersMarkedAsRead message)
        {
            UpdateBadge();
        }

        //  IMailSubscriber implementation
        public void MailReceived(ProductsUpdatedMailMessage message)
        {
            UpdateBadge();
        }

        // Lifecycle

        private void OnEnable()
        {
            MailMessenger.Subscribe<OfferManagerStateChanged>(this);
            MailMessenger.Subscribe<OfferCollectionUpdated>(this);
            MailMessenger.Subscribe<OffersMarkedAsRead>(this);
            MailMessenger.Subscribe<ProductsUpdatedMailMessage>(this);
            UpdateBadge();
            UpdateTimer();
        }

        private void OnDisable()
        {
            MailMessenger.Unsubscribe<OfferManagerStateChanged>(this);
            MailMessenger.Unsubscribe<OfferCollectionUpdated>(this);
            MailMessenger.Unsubscribe<OffersMarkedAsRead>(this);
            MailMessenger.Unsubscribe<ProductsUpdatedMailMessage>(this);
            StopTimer();
        }

        // Private methods

        private void SetBadge(int value)
        {
            if (_badgeValue == value)
                return;

            _badgeValue = value;
            _badgeText.text = UIUtils.GetStringWithUpperLimit(_badgeValue, 11);
            _badge.SetActive(_badgeValue > 0);
        }

        private void SetOffer(IOffer offer)
        {
            if (_offer == offer)
                return;

            _offer = offer;

            if (!gameObject.activeInHierarchy)
                return;

            if (_coroutine != null)
                StopCoroutine(_coroutine);

            _coroutine = _offer != null ? StartCoroutine(TimerUpdating(1)) : null;
        }

        private void UpdateBadge()
        {
            SetBadge(MenuContext.OfferManager != null ? MenuContext.OfferManager.GetUnreadCount() : 0);
        }

        private void UpdateTimer()
        {
            SetOffer(FindTopPriorityOffer());
        }

        private void StopTimer()
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
            }

            _timer.SetActive(false);
            _offer = null;
        }

        // Coroutines
        
        private IEnumerator TimerUpdating(float period = 1.0f)
        {
            var delay = new WaitForSeconds(period);
            _timer.SetActive(true);

            do
            {
                var seconds = (float)Math.Ceiling(_offer.GetTtl(ServerTimeUtils.currentServerTime) / 1000f);
                _timerText.text = UIUtils.GetStringForSeconds(seconds);
                yield return delay;
            } while (_offer.State != OfferState.Invalidated);

            _timer.SetActive(false);
            _offer = null;
            _coroutine = null;
        }

        private static IOffer FindTopPriorityOffer()
        {
            var offers = MenuContext.OfferManager.FindOffersToShow();
            offers.RemoveAll(o => o.Type != "GLOBAL_OFFER" && !o.Read);
            if (offers.Count == 0)
                return null;

            var currentServerTime = ServerTimeUtils.currentServerTime;
            offers.Sort((lp, rp) => lp.GetTtl(currentServerTime).CompareTo(rp.GetTtl(currentServerTime)));

            return offers[0];
        }
    }
}
