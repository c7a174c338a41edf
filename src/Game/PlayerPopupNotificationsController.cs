/*
 * Shows player-facing popups. A level-up popup is checked whenever the player loads, levels up or
 * changes parameters. A warning on OS versions below 7.1 is shown on load at most once a day.
 * Rate-us and feedback popups are driven by mail messages. Begin subscribes to the player events
 * and mail and runs one check right away. End removes each of those subscriptions and closes an
 * open rate popup.
 */
using System;
using Game.Core;
using Game.Diagnostics;
using Game.Localization;
using Game.Mail;
using GameUI;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Game
{
    public class PlayerPopupNotificationsController: Service, IMailSubscriber<RateAppMailMessage>, IMailSubscriber<InternalMailMessage>
    {
        private const string MinSupportedOSVersion = "7.1";
        
        private GameUI.RateUsPopup _rateUsPopup;
        
        public override void Begin()
        {
            // The same check runs on level-up, on load and on parameter changes. Each one goes
            // through the loaded guard.
            Player.playerLevelUpEvent += CheckPopups;
            Player.playerLoadedEvent += CheckPopups;
            Player.playerLoadedEvent += CheckAndShowUnsupportedOS;
            Player.playerParamsChangedEvent += CheckPopups;
            MailMessenger.Subscribe<RateAppMailMessage>(this);
            MailMessenger.Subscribe<InternalMailMessage>(this);
            // Covers a player that was already loaded before these subscriptions existed.
            CheckPopups();
        }

        public override void End()
        {
            Player.playerLevelUpEvent -= CheckPopups;
            Player.playerLoadedEvent -= CheckPopups;
            Player.playerLoadedEvent -= CheckAndShowUnsupportedOS;
            Player.playerParamsChangedEvent -= CheckPopups;
            MailMessenger.Unsubscribe<RateAppMailMessage>(this);
            MailMessenger.Unsubscribe<InternalMailMessage>(this);
            
            if (_rateUsPopup != null)
            {
                _rateUsPopup.Close();
            }
        }
        
        private void CheckPopups()
        {
            // Before the player is loaded, the inbox and level-up data are not read.
            if (Player.isLoaded)
            {
                Player.ParseInbox();

                CheckAndShowLevelUp();
            }
        }

        private void CheckAndShowUnsupportedOS()
        {
            // 24 * 3600 * 1000 is 86400000 ms, which is one day of server time. Both conditions
            // must hold, so supported versions never see the popup.
            if( !NativeUtils.IsOSVersionGreaterOrEqual(MinSupportedOSVersion) && ( ServerTimeUtils.currentServerTime - Player.lastUnsupportedOSPopupShowTime > 24 * 3600 * 1000 ) )
            {
                var parameters = new UniversalPopupParameters
                {
                    HideButton = false,
                    CaptionText = Localization.Localization.GetText("hangar/os_popup/title", true),
                    MainText = Localization.Localization.GetText("hangar/os_popup/text1", false),
                    DialogType = UniversalPopupParameters.PopupType.InfoPopup,
                    Buttons = new ButtonForPopupParameters[]
                    {
                         new ButtonForPopupParameters
                         {
                             Decision = ButtonDecisionColor.Minor,
                             Text = Localization.Localization.GetText("OK", true),
                             PropagateBehaviorOnHideClick = true,
                             OnClick = () =>
                             {
                                 // The timestamp is written in the button handler, so the one-day
                                 // wait starts only from this click.
                                 Player.lastUnsupportedOSPopupShowTime = ServerTimeUtils.currentServerTime;
                             }
                         }
                    }
                };

                UniversalPopup.Create(parameters);
            }
        }

        private void CheckAndShowLevelUp( )
        {
            var levelUpInfo = Player.lastLevelUpInfo;
            if (levelUpInfo != null && !levelUpInfo.used)
            {
                // The flag is set before the popup is created, so repeated events for the same
                // level-up show it once.
                levelUpInfo.used = true;
                LevelUpPopup.Create();
            }
        }

        #region IMAIL_SUBSCRIBER

        public void MailReceived(RateAppMailMessage mailMessage)
        {
            // Only one rate popup exists at a time. Further messages while it is open are just
            // marked read.
            if (_rateUsPopup == null)
            {
                Game.Mail.MailMessenger.MarkMessageIsProcessed(mailMessage, true);
                _rateUsPopup = GameUI.RateUsPopup.Create(mailMessage.WithCheckboxes, mailMessage.ShowReason, mailMessage);
                // The close callback clears the field, so a later message can open a new popup.
                _rateUsPopup.Bind(null, null, null, () =>
                {
                    _rateUsPopup = null;
                });
            }
            else
            {
                Game.Mail.MailMessenger.MarkMessageAsRead(mailMessage);
            }
        }

        public void MailReceived(InternalMailMessage mailMessage)
        {
            var internalMessage = mailMessage as InternalMailMessage;
            // Messages without a feedback URL are neither marked read nor shown.
            if (!string.IsNullOrEmpty(internalMessage.FeedbackUrl))
            {
                Game.Mail.MailMessenger.MarkMessageAsRead(mailMessage);
                FeedbackTestPopup.Create(internalMessage.FeedbackUrl);
            }
        }

        #endregion
    }
}
