/*
 * Shows newly arrived referral reward messages as list items, then opens the referrals screen when
 * the player confirms. Closing marks every message read. Hiding without a close turns their
 * processed flag back off so they are not treated as handled. Either path empties the list
 * afterwards.
 */
namespace GameUI
{
    using System;
    using System.Collections.Generic;
    using Game.Mail;
    using UnityEngine;

    public class ReferralBonusPopup : Window
    {
        [SerializeField] private Transform _content;

        private bool _isClosed;
        private List<InviterRewardMailMessage> _newReferralMessages = new List<InviterRewardMailMessage>();

        public static ReferralBonusPopup Create(List<InviterRewardMailMessage> messages)
        {
            var window = UIUtils.InstantinateElement("UI/Popups/ReferralBonusPopup").GetComponent<ReferralBonusPopup>();
            // The caller's list is stored as is, and it is cleared when the popup is closed or
            // hidden.
            window._newReferralMessages = messages;
            return window;        
        }

        public override void OnShow()
        {
            for (var i = 0; i < _newReferralMessages.Count; i++)
            {
                // The index only alternates the row background color.
                ReferralListItem item = ReferralListItem.Create(_newReferralMessages[i], _newReferralMessages.IndexOf(_newReferralMessages[i]));
                item.SetParent(_content);
            }
            base.OnShow();
        }

        public override void OnHide()
        {
            // A hide that is not part of a close puts the messages back to not processed.
            if (!_isClosed){
                MarkMessagesAsNotProcess();
            }
            base.OnHide();
        }

        public override void Close()
        {
            MarkMessagesAsRead();
            // The flag is set before `base.Close`, so any `OnHide` that follows does not undo the
            // read marks.
            _isClosed = true;
            base.Close();
        }

        public void OnOkClick()
        {
            Close();
            UIScreen.Show(ScreensManager.Screens.Referrals);
        }

        private void MarkMessagesAsRead()
        {
            for (var i = 0; i < _newReferralMessages.Count; i++) {
                if (_newReferralMessages[i] != null) {
                    MailMessenger.MarkMessageAsRead(_newReferralMessages[i]);
                }
            }
            _newReferralMessages.Clear();
        }

        private void MarkMessagesAsNotProcess()
        {
            for (var i = 0; i < _newReferralMessages.Count; i++) {
                if (_newReferralMessages[i] != null)
                {
                    MailMessenger.MarkMessageIsProcessed(_newReferralMessages[i], false);
                }
            }
            _newReferralMessages.Clear();
        }
    }
}
