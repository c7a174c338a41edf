/*
 * Shows a gift message from a clan member, with its amount, the sender's name and level, and a
 * token-pack icon picked from the amount. Create stores the message and hide callback before the
 * window shows. SendGift opens the clanmate bank for the sender and then closes the popup.
 */
using System;

using BattleMechs.Client.Message;

using Game.Localization;
using Game.Mail;
using Solvovel.App.Utils;

using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class FestivalMoneyGiftPopup : Window
    {
        [SerializeField]
        private Text Count;

        [SerializeField]
        private Text Nickname;

        [SerializeField]
        private Text Level;

        [SerializeField]
        private ChangeIconById ItemImage;

        private ClanGiftMailMessage _message;

        private Action _onHideAction;

        public static FestivalMoneyGiftPopup Create(ClanGiftMailMessage message, Action onHide)
        {
            // The prefab is expected to carry a FestivalMoneyGiftPopup component; the message and
            // callback must be set here before OnShow reads them.
            var componenet = UIUtils.InstantinateElement(PrefabPath).GetComponent<FestivalMoneyGiftPopup>();
            componenet._message = message;
            componenet._onHideAction = onHide;
            return componenet;
        }

        public override void OnShow()
        {
            // With no message the texts and icon are left as they are in the prefab.
            if (_message == null)
            {
                return;
            }

            Count.text = _message.Count.ToString();
            Nickname.text = _message.SenderName;
            Level.text = _message.SenderLevel.ToString();

            // Icon tiers: up to 120 is small, 121 to 1350 is medium, above that large; e.g. a
            // count of 500 picks the medium icon.
            if (_message.Count <= TokenPackSmall)
            {
                ChangeIconById.Change(TokenPackSmallId, ItemImage.gameObject);
            }
            else if (_message.Count <= TokenPackMedium)
            {
                ChangeIconById.Change(TokenPackMediumId, ItemImage.gameObject);
            }
            else
            {
                ChangeIconById.Change(TokenPackLargeId, ItemImage.gameObject);
            }
        }

        public override void OnHide()
        {
            // The hide callback is optional and runs each time the window hides.
            if (_onHideAction != null)
            {
                _onHideAction();
            }
        }

        public void SendGift()
        {
            // The sender's ID and name come from the stored message, so SendGift needs Create to
            // have supplied one.
            MoneyController.ShowBankClanmate(_message.SenderId, _message.SenderName, string.Empty, true, AnalyticsSource);
            Close();
        }

        private const string PrefabPath = "UI/Popups/FestivalMoneyGiftPopup";

        private const int TokenPackSmall = 120;

        private const int TokenPackMedium = 1350;

        private const string TokenPackSmallId = "token_small";

        private const string TokenPackMediumId = "token_medium";

        private const string TokenPackLargeId = "token_large";

        private const string AnalyticsSource = "ResponseGift";
    }
}
