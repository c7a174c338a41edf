using UnityEngine;
using System;
using UnityEngine.UI;
using Game.Core;

namespace GameUI
{
    /// <summary>
    /// Referral statistics screen: reward and count for each of three referral channels, plus a
    /// list of invitees.
    /// </summary>
    public class ReferralScreenPart : BaseUIScreenPart
    {
        [SerializeField]
        private Text _rewardReferrals;
        [SerializeField]
        private Text _countReferrals;
        [SerializeField]
        private Text _rewardPosts;
        [SerializeField]
        private Text _countPosts;
        [SerializeField]
        private Text _rewardQuests;
        [SerializeField]
        private Text _countQuests;
        [SerializeField]
        private Transform _content;
        [SerializeField]
        private Text _rewardForDescription;

        private BattleMechs.Client.Message.ReferralInfoMessage _referralInfo;

        /// <summary>
        /// The invitee reward text comes from Player, not from info, so it is set even when info is
        /// null.
        /// </summary>
        public void SetInfo(BattleMechs.Client.Message.ReferralInfoMessage info)
        {
            _referralInfo = info;
            _rewardForDescription.text = Player.DreamSquadInviteeReward.ToString();
            SetupStatisticsBlock();
            SetupFriendsList();
        }

        public void OnBackButtonClick()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen();
        }
        public void OnBuyButtonClick()
        {
            UIScreen.Show(ScreensManager.Screens.InfluenceShop);
        }

        private void SetupStatisticsBlock()
        {
            if (_referralInfo == null)
            {
                return;
            }

            _rewardReferrals.text = Convert.ToString(_referralInfo.InviteePlayerReward);
            _countReferrals.text = Convert.ToString(_referralInfo.InviteePlayerCount);

            _rewardPosts.text = Convert.ToString(_referralInfo.InvitePostReward);
            _countPosts.text = Convert.ToString(_referralInfo.InvitePostCount);

            _rewardQuests.text = Convert.ToString(_referralInfo.SentInviteReward);
            _countQuests.text = Convert.ToString(_referralInfo.SentInviteCount);
        }

        private void SetupFriendsList()
        {
            // An empty or missing invitee list adds no rows. Earlier rows under _content are not
            // removed here.
            if (_referralInfo == null || _referralInfo.Invitees == null || _referralInfo.Invitees.Count <= 0)
            {
                return;
            }

            for (var i = 0; i < _referralInfo.Invitees.Count; i++)
            {
                var invitee = _referralInfo.Invitees[i];

                // The list index is passed in, so each row knows its position.
                var item = ReferralListItem.Create(invitee, i);
                item.SetParent(_content);
            }
        }
    }
}
