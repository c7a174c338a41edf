/*
 * Extends the lottery card for the monopoly board with a position marker, a rarity-tinted
 * highlight back for EQUIP and MECH rewards, and an animated reward swap. UpdateReward stores the
 * new data and plays the swap state. The actual re-render happens later, when the
 * AnimationEventReceiver reports the upgrade event, so the content changes at the moment set by
 * the animation clip.
 */
using BattleMechs.Client.Message.Gacha.Reward;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using WWR.UI.Components;
using Animator = UnityEngine.Animator;

namespace MVCS.View.Gacha.Lottery.Widgets {

    // наследование - для переиспользования кода лай гахчи.
    public class MonopolyGachaItemRenderer : LotteryGachaRewardItem, IMonopolyFieldItem {
        private static readonly string UpgradeEventKey = "upgrade";
        

        /// <summary>
        /// Pending data for the swap. UpdateReward sets it, and it is applied only when the upgrade
        /// animation event arrives.
        /// </summary>
        private LuckyGachaRewardData _upgradeData;

        private Animator PositionMarkerAnimator {
            get { return RequireComponent<Animator>("#normalCardState#positionMarker"); }
        }

        private TintSwitcher EntireItemBack {
            get { return GetComponent<TintSwitcher>("#normalCardState#entireItemBack"); }
        }

        private AnimationEventReceiver AnimationEventReceiver {
            get { return GetComponent<AnimationEventReceiver>(RootKey); }
        }
        
        protected override void OnInitialize() {
            base.OnInitialize();
            // OnEventReceived ignores event keys other than upgrade.
            AnimationEventReceiver.OnEventFired.MapListener(OnEventReceived).DisposeWith(this);
        }

        public override void SetData(LuckyGachaRewardData data) {
            base.SetData(data);
            UpdateEntireItemTint(data.Message);
        }

        private void UpdateEntireItemTint(GachaRewardMessage message) {
            var contentType = message.ContentItemInfo.Type;
            // Only EQUIP and MECH content types show the highlight back, but the tint is set from
            // the rarity in every case.
            var isHighlightType = contentType == "EQUIP" || contentType == "MECH";
            EntireItemBack.TrySetActive(isHighlightType);
            EntireItemBack.SetTint(message.Rarity, "NORMAL");
        }

        private void OnEventReceived(string eventKey) {
            if(eventKey == UpgradeEventKey) {
                // This goes through the overridden SetData, so both the base card and the
                // highlight tint are refreshed.
                SetData(_upgradeData);
            }
        }

        private static readonly int FadeInHash = Animator.StringToHash("fade-in");
        private static readonly int FadeOutHash = Animator.StringToHash("fade-out");
        private static readonly int VisibleHash = Animator.StringToHash("visible");
        private static readonly int HiddenHash = Animator.StringToHash("hidden");
        private static readonly int SwapHash = Animator.StringToHash("swap");
        /// <summary>
        /// Unlike the start cell, this leaves the marker's active state alone. Force only chooses
        /// the static visible or hidden state over the fade.
        /// </summary>
        public void SetCurrentPosition(bool isCurrentPosition, bool force = false) {
            if(force) {
                PositionMarkerAnimator.Play(isCurrentPosition ? VisibleHash : HiddenHash);
            } else {
                PositionMarkerAnimator.Play(isCurrentPosition ? FadeInHash : FadeOutHash);
            }
        }

        public void UpdateReward(LuckyGachaRewardData viewModelReward) {
            _upgradeData = viewModelReward;
            Animator.Play(SwapHash);
        }
    }
}
