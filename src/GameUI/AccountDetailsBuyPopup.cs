/*
 * Purchase confirmation popup showing the player's nickname, ID, level and last week's activity
 * score. Create instantiates it and calls Init, which starts a scoreboard request for the activity
 * value. When billing is not yet supported, Init also disables the purchase button until a
 * BillingSupportedMailMessage arrives. Purchase and Cancel each run their callback and then close.
 * Close unsubscribes from mail and calls SafeRelease on the scoreboard request.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Leagues;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class AccountDetailsBuyPopup : Window, IMailSubscriber<BillingSupportedMailMessage>
    {
        private const string AccountDetailsBuyPopupPath = "UI/Popups/AccountDetailsBuyPopup";

        [SerializeField] private Button _purchaseButton;
        [SerializeField] private GameObject _loadingScoreAnimationObject;
        [SerializeField] private GameObject _preparingBillingAnimationObject;

        [SerializeField] private Text _playerNickname;
        [SerializeField] private Text _playerId;
        [SerializeField] private Text _playerLevel;
        [SerializeField] private Text _playerActivity;
        [SerializeField] private Text _purchaseButtonText;

        private Action _onPurchase;
        private Action _onCancel;
        private Holder _scoreBoardLoadRequest;

        /// <summary>
        /// Parameter order differs from Init: Create takes cancel then OK, and Init takes OK then
        /// cancel. If the prefab lacks the component, nothing is initialized.
        /// </summary>
        public static void Create(Action onCancelClick, Action onOkClick)
        {
            var popup = UIUtils.InstantinateElement(AccountDetailsBuyPopupPath).GetComponent<AccountDetailsBuyPopup>();
            if (popup != null)
            {
                popup.Init(onOkClick, onCancelClick);
            }
        }

      

        private void OnGotScoreboard(ScoreboardEntry scoreboardEntry)
        {
            // The holder is released as soon as the entry arrives; the spinner is then hidden with
            // PreviousWeekScores shown.
            _scoreBoardLoadRequest.SafeRelease();

            _playerActivity.text = scoreboardEntry.Player.ActivityScores.PreviousWeekScores.ToString();
            _loadingScoreAnimationObject.SetActive(false);
        }

        /// <summary>
        /// On failure the activity text stays empty and only the spinner is hidden.
        /// </summary>
        private void OnFailedRetrievingScoreboard(int status, ResponseError code, ErrorMessage message)
        {
            _scoreBoardLoadRequest.SafeRelease();
            _loadingScoreAnimationObject.SetActive(false);
        }

        private void Init(Action onOkClick, Action onCancelClick)
        {
            _playerNickname.text = Player.name;
            // Produces "ID: " followed by the battle tag.
            _playerId.text = string.Format("{0}: {1}", "ID", Player.battleTag);
            _playerLevel.text = Player.level.ToString();
            _playerActivity.text = string.Empty;
            _loadingScoreAnimationObject.SetActive(true);

            // The holder is kept so Close can release it if the popup closes before any response.
            _scoreBoardLoadRequest = MenuContext.LeagueManager.GetScoreboardEntryById(Player.id, 
                OnGotScoreboard, 
                OnFailedRetrievingScoreboard);

            // Combined with += into fields that start null; Create calls Init once per popup.
            _onCancel += onCancelClick;
            _onPurchase += onOkClick;
            // Subscribes only when billing is unsupported at open time; MailReceived later
            // restores the button.
            if (!ApplicationContext.MoneyController.IsSupported())
            {
                MailMessenger.Subscribe<BillingSupportedMailMessage>(this);

                _purchaseButtonText.enabled = false;
                _preparingBillingAnimationObject.SetActive(true);
                _purchaseButton.interactable = false;
            }
        }

        public void Purchase()
        {
            // The callback runs before Close, while the popup is still open.
            _onPurchase.SafeInvoke();
            Close();
        }

        public void Cancel()
        {
            _onCancel.SafeInvoke();
            Close();
        }

        public override void Close()
        {
            // Purchase and Cancel both end here, so the subscription and the request are dropped
            // on either choice.
            MailMessenger.Unsubscribe<BillingSupportedMailMessage>(this);
            _scoreBoardLoadRequest.SafeRelease();
            base.Close();
        }

        public void MailReceived(BillingSupportedMailMessage message)
        {
            // Unsubscribes after the first message, then restores the button text and
            // interactivity that Init turned off.
            MailMessenger.Unsubscribe<BillingSupportedMailMessage>(this);
            _preparingBillingAnimationObject.SetActive(false);
            _purchaseButtonText.enabled = true;
            _purchaseButton.interactable = true;
        }
    }
}
