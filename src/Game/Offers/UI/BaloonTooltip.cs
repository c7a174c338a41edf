/*
 * Displays balloon tooltip messages as an animated bubble attached to the mount point that
 * OfferTooltipsService exposes. It listens for tooltip messages from Awake to OnDestroy, even
 * while its GameObject is inactive. It listens for screen and dialog changes only between
 * accepting a message and finishing its tween. Each of those changes retries showing the pending
 * message, so a message that arrives with no mount point is shown once one exists. When the tween
 * finishes, the message is dropped and the object hidden.
 */
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using Scripts.Utils;
using UI;
using UnityEngine;

namespace Game.Offers.UI
{
    public class BaloonTooltip : MonoBehaviour, IMailSubscriber<ScreenChangedMessage>,
        IMailSubscriber<DialogStateUpdatedMessage>, IMailSubscriber<BaloonTooltipMalMessage>
    {
        [SerializeField] private Text _tooltipText;

        [SerializeField] private Image _percentImage;

        [SerializeField] private GameObject _button;

        [SerializeField] private BaloonTween _tweeningBehaviour;

        /// <summary>
        /// Screens on which a running tooltip may stay; a change to any other screen hides it.
        /// </summary>
        [SerializeField] private List<ScreensManager.Screens> _screenWhiteList;

        private BaloonTooltipMalMessage _message;

        private string _offerId;

        private void Awake()
        {
            MailMessenger.Subscribe<BaloonTooltipMalMessage>(this);
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            UnsubscribeUiStateEvents();
            MailMessenger.Unsubscribe<BaloonTooltipMalMessage>(this);
        }

        public void MailReceived(BaloonTooltipMalMessage message)
        {
            // A message that arrives while a tooltip is animating is dropped, not queued.
            if (_tweeningBehaviour.InProgress)
            {
                return;
            }
            SubscribeUiStateEvents();
            _percentImage.gameObject.SetActive(message.ShowImage);
            _button.gameObject.SetActive(message.OnClick != null);
            _message = message;
            TryShowElement();
        }

        public void MailReceived(ScreenChangedMessage message)
        {
            // Switching to a screen outside the white list hides the running bubble with no retry.
            // On listed screens, or when no tween is running, it tries to show the pending
            // message.
            if (_tweeningBehaviour.InProgress && !_screenWhiteList.Contains(message.NewScreen.ScreenType))
            {
                _tweeningBehaviour.Hide();
                return;
            }
            TryShowElement();
        }

        public void MailReceived(DialogStateUpdatedMessage message)
        {
            TryShowElement();
        }

        private void SubscribeUiStateEvents()
        {
            MailMessenger.Subscribe<ScreenChangedMessage>(this);
            MailMessenger.Subscribe<DialogStateUpdatedMessage>(this);
        }

        private void UnsubscribeUiStateEvents()
        {
            MailMessenger.Unsubscribe<ScreenChangedMessage>(this);
            MailMessenger.Unsubscribe<DialogStateUpdatedMessage>(this);
        }

        private void TryShowElement()
        {
            if (_message == null)
            {
                return;
            }
            var mountPoint = MenuContext.OfferTooltipsService.TargetTransform;
            // Without a mount point the message stays pending; the in-progress check keeps
            // StartMovement from being called on a running tween.
            if (mountPoint != null && !_tweeningBehaviour.InProgress)
            {
                gameObject.SetActive(true);
                // IdleDuration is divided by 1000 before it is handed to the tween, so 5000
                // becomes 5.
                _tweeningBehaviour.StartMovement(mountPoint, _message.IdleDuration / 1000.0f, OnTweenFinished);
                _tooltipText.text = Localization.Localization.GetText(_message.LocalizationKey);
            }
        }

        private void OnTweenFinished()
        {
            _message = null;
            UnsubscribeUiStateEvents();
            gameObject.SetActive(false);
        }

        public void OnTransitionButtonClick()
        {
            // Clicks are ignored while the tween state is Backward.
            if (_tweeningBehaviour.State != BaloonTweenStates.Backward)
            {
                _message.OnClick.SafeInvoke();
            }
        }
    }
}
