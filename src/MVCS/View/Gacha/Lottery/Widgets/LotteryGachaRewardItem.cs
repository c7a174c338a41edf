/*
 * Controls one lottery card with two faces. The normal face is a nested GachaRewardItem showing
 * the reward, and the unknown face is a button carrying the price to open it. SetData picks the
 * visible face from the gacha view state and the item status. The public methods play the card
 * Animator's flip, open and start-open states, the wheel VFX and a shine effect, in whatever order
 * the caller sequences them. Clicks are re-dispatched outward: the unknown face as OnItemOpen, the
 * normal face as OnItemExclude, and the info button as OnItemInfo.
 */
using System;
using BattleMechs.Client.Message.Gacha.Lottery;
using BattleMechs.Client.Message.Gacha.Reward;
using MVCS.View;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Game.Core;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;

namespace MVCS.View.Gacha.Lottery.Widgets {
    public class LotteryGachaRewardItem : LinkItemRenderer<LuckyGachaRewardData>, IDisposable {
        private static readonly int CloseCardAnimaton = Animator.StringToHash("close-card");
        private static readonly int OpenCardAnimaton = Animator.StringToHash("open-card");
        private static readonly int StartOpenCardAnimaton = Animator.StringToHash("start-open");
        private static readonly int WheelOfFortuneOpenAnimation = Animator.StringToHash("spin-wheel");

        public readonly Signal<string> OnItemExclude = new Signal<string>();
        public readonly Signal<string> OnItemOpen = new Signal<string>();
        public readonly Signal<ContentItemInfo> OnItemInfo = new Signal<ContentItemInfo>();

        public LotteryGachaRewardItem() {
        }

        private GachaRewardItem VisibleState {
            get { return RequireLinks<GachaRewardItem>("#normalCardState"); }
        }

        private ButtonLinks UnknownState {
            get { return RequireLinks<ButtonLinks>("#unknownCardState"); }
        }

        private CurrencyItemRenderer OpenPrice {
            get { return RequireLinks<CurrencyItemRenderer>("#unknownCardState#button#openPrice"); }
        }

        public Animator Animator {
            get { return GetComponent<Animator>(string.Empty); }
        }

        private Animator OpenVfxAnimation {
            get { return GetComponent<Animator>("#normalCardState#spin-vfx"); }
        }

        private ShininessEffectPlayer BlinkAnimation {
            get { return GetComponent<ShininessEffectPlayer>("#shine-effect-container"); }
        }

        public LuckyGachaRewardData Data { get; private set; }


        protected override void OnInitialize() {
            base.OnInitialize();
            // Reward amounts are formatted by UIUtils.GetStringForBigValues with ceiling rounding.
            VisibleState.Reward.ValueFormat = x => UIUtils.GetStringForBigValues(x, UIUtils.RoundRule.Ceiling);
            UnknownState.May(x => {
                // Data is read at click time, so the id comes from the latest SetData.
                x.OnClick.MapListener(() => OnItemOpen.Dispatch(Data.Message.Id)).DisposeWith(this);
            });
            // The normal face's OnClick already carries the reward id, so its Dispatch is wired
            // straight through as the exclude request.
            VisibleState.OnClick.MapListener(OnItemExclude.Dispatch).DisposeWith(this);
            VisibleState.OnInfo.MapListener(OnItemInfo.Dispatch).DisposeWith(this);
        }

        public override void SetData(LuckyGachaRewardData data) {
            // Data is assigned before SetRegime, which reads Data.Status.
            Data = data;
            // Face switching runs only when an unknown face exists. Without one, the normal face
            // keeps its current visibility.
            UnknownState.May(() => SetRegime(data.GachaViewState));
            VisibleState.SetData(data);
            OpenPrice.May(x => {
                x.SetData(data.OpenPrice);
                // A price count of 0 still passes the data to the widget but keeps the widget
                // hidden.
                x.SetVisible(data.OpenPrice.Count > 0);
            });
        }

        /// <summary>
        /// ExcludeItems shows every card face up with info enabled. In FirstRun and Run, an
        /// AVAILABLE card stays face down with info disabled, and any other status, such as DROPPED
        /// or EXCLUDED, is shown face up.
        /// </summary>
        private void SetRegime(LuckyGachaViewState gachaState) {
            switch(gachaState) {
                case LuckyGachaViewState.ExcludeItems:
                    VisibleState.SetVisible(true);
                    UnknownState.SetVisible(false);
                    VisibleState.SetInfoInteractable(true);
                    break;

                case LuckyGachaViewState.FirstRun:
                case LuckyGachaViewState.Run:
                    VisibleState.SetVisible(Data.Status != "AVAILABLE");
                    UnknownState.SetVisible(Data.Status == "AVAILABLE");
                    VisibleState.SetInfoInteractable(Data.Status != "AVAILABLE");
                    break;
            }
        }


        public void Dispose() {
            // The nested normal face holds its own subscriptions, so it is disposed before this
            // card's own.
            VisibleState.Dispose();
            DisposeSyntax.DisposeBy(this);
        }

        /// <summary>
        /// The price is hidden before the close-card state plays, so it is already gone as the card
        /// closes.
        /// </summary>
        public void FlipBack() {
            HidePrice();
            Animator.Play(CloseCardAnimaton);
        }

        public void FlipOpen() {
            Animator.Play(OpenCardAnimaton);
        }

        /// <summary>
        /// Unlike FlipOpen, this clears the received overlay first, so the revealed face does not
        /// carry it.
        /// </summary>
        public void OpenReward() {
            VisibleState.HideRecevedState();
            Animator.Play(OpenCardAnimaton);
        }

        public void MarkReceived() {
            VisibleState.PlayRecevedAnimation();
        }

        public void StartOpen() {
            Animator.Play(StartOpenCardAnimaton);
        }

        public void ShowWheelVfx() {
            OpenVfxAnimation.Play(WheelOfFortuneOpenAnimation);
        }

        public void ShowPrice() {
            OpenPrice.TrySetVisible(true);
        }

        public void HidePrice() {
            OpenPrice.TrySetVisible(false);
        }

        /// <summary>
        /// The shine container is activated before PlayEffect. ResetAnimation undoes this in
        /// reverse order: it stops the effect, then deactivates the container.
        /// </summary>
        public void Blink() {
            BlinkAnimation.TrySetActive(true);
            BlinkAnimation.PlayEffect();
        }

        public void ResetAnimation() {
            BlinkAnimation.StopEffect();
            BlinkAnimation.TrySetActive(false);
        }
    }
}
