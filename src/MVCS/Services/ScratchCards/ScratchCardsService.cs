/*
 * Runs the scratch-cards feature from the server custom params held by PlayerService. It
 * subscribes to triggered-offer mail, and a SCRATCH_CARD_BANNER offer dispatches
 * ShowScratchCardsPopupSignal. The listener mapped in Initialize opens the popup only when the
 * config enables the banner. Both link methods open their URL only when the config exists and the
 * link is non-empty. Dispose unsubscribes from mail and releases the signal listener.
 */
using System;
using Game.Core;
using Game.Logs;
using Game.Mail;
using MVCS.Services.Player;
using MVCS.View.ScratchCards.ScratchCardsPopup;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using ServiceExtensions;
using UnityEngine;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.Services.ScratchCards
{
    public class ShowScratchCardsPopupSignal : strange.extensions.signal.impl.Signal
    {
    }

    public class ScratchCardsService : IScratchCardsService, IInitializable, IDisposable, IMailSubscriber<TriggeredOfferMailMessage>
    {

        [Inject] private PlayerService _playerService;
        [Inject] private ShowScratchCardsPopupSignal _showScratchCardsPopupSignal;
        /// <summary>
        /// Holds the signal mapping made in Initialize, so Dispose can release it along with
        /// anything else added later.
        /// </summary>
        private DisposableCollection _disposer = new DisposableCollection();

        private readonly SubLogger _logger = LoggersRepository.Get(typeof (ScratchCardsService));

        public bool ShowScratchCardsInfo
        {
            get
            {
                // A missing config message means the banner is treated as disabled, and the flag
                // is never read through a null reference.
                return _playerService.CustomParams.ScratchCardsConfigMessage != null &&
                       _playerService.CustomParams.ScratchCardsConfigMessage.ScratchCardsBannerEnabled;
            }
        }

        public void Initialize()
        {
            MailMessenger.Subscribe(this);
            _disposer += _showScratchCardsPopupSignal.MapListener(ShowScratchCardsPopup);
        }

        public void Dispose()
        {
            MailMessenger.Unsubscribe(this);
            _disposer.Dispose();
        }

        public void OpenScratchCardsLink()
        {
            if (_playerService.CustomParams.ScratchCardsConfigMessage == null)
            {
                return;
            }

            var link = _playerService.CustomParams.ScratchCardsConfigMessage.ScratchCardsLink;

            // A null or empty link is ignored without any feedback.
            if (!string.IsNullOrEmpty(link))
            {
                Application.OpenURL(link);
            }
        }

        public void OpenScratchCardsLinkDescription()
        {
            if (_playerService.CustomParams.ScratchCardsConfigMessage == null)
            {
                return;
            }

            var link = _playerService.CustomParams.ScratchCardsConfigMessage.ScratchCardsLinkDescription;

            if (!string.IsNullOrEmpty(link))
            {
                Application.OpenURL(link);
            }
        }

        private void ShowScratchCardsPopup()
        {
            // The flag is checked again at show time, so a dispatched signal does nothing if the
            // banner has since been disabled.
            if (ShowScratchCardsInfo)
            {
                ScratchCardsPopup.Create();
            }
        }

        public void MailReceived(TriggeredOfferMailMessage message)
        {
            if (message.HasTriggerOffer("SCRATCH_CARD_BANNER"))
            {
                // Going through the signal instead of calling ShowScratchCardsPopup directly sends
                // the request to the same listener, and that listener applies the banner check.
                _showScratchCardsPopupSignal.May(s => s.Dispatch());
            }
        }
    }
}
