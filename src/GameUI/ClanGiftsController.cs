/*
 * Shows a popup for each clan gift mail message received while the service runs, from
 * MailMessenger subscription in Begin until End unsubscribes and forgets pending messages.
 * Festival gifts get a festival popup, and other gifts get a gold or premium popup with localized
 * text. When a popup calls back, the message is marked read and removed from the pending list.
 */
using System;
using System.Collections.Generic;
using GameUI;
using Battlehub.Utils;
using Game.Core;
using UnityEngine;
using Game.Localization;
using Game.Mail;


namespace GameUI
{
    
    public class ClanGiftsController : Service, IMailSubscriber<ClanGiftMailMessage>
    {
        /// <summary>
        /// Messages whose popups are open. A message already in this list (compared with ==) is
        /// ignored, so a repeated delivery does not open a second popup.
        /// </summary>
        List<ClanGiftMailMessage> _currentMessages = new List<ClanGiftMailMessage>();
        private const string _tagGiftGold = "clan/gift_receive_message_gold";
        private const string _tagGiftPrem = "clan/gift_receive_message_premium";

        public override void Begin ()
        {
            SubscribeToEvents ();
        }

        public override void End ()
        {
            UnsibscribeFromEvents ();
            _currentMessages.Clear ();
        }

        public void MailReceived (ClanGiftMailMessage message)
        {
			if (_currentMessages.Find (m => m == message) != null)
            {
                return;
            }
            _currentMessages.Add(message);

            // A non-empty FestivalType selects the festival popup and returns early, skipping the
            // gold/premium text path.
            if (!string.IsNullOrEmpty(message.FestivalType))
            {           // фестивальный подарок
				FestivalMoneyGiftPopup.Create (message, () => {
					MailMessenger.MarkMessageAsRead(message);
					_currentMessages.Remove(message);
                });
                return;
            }

			// Only the exact value "PREM" selects the premium text; any other Type, including
			// null, uses the gold text.
			var tag = message.Type == "PREM" ? _tagGiftPrem : _tagGiftGold;
			ClanGiftPopup.Create(Localization.GetFormattedText(tag, false, message.SenderName, message.Count), () => {
				MailMessenger.MarkMessageAsRead(message);
				_currentMessages.Remove(message);
			});
        }

        private void SubscribeToEvents ()
        {
            MailMessenger.Subscribe<ClanGiftMailMessage> (this);
        }


        private void UnsibscribeFromEvents ()
        {
            MailMessenger.Unsubscribe<ClanGiftMailMessage> (this);
        }
    }
}
