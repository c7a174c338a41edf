/*
 * Renders one face of a gacha reward card. It fills the reward, the rarity tint and the
 * main-reward background from a LuckyGachaRewardData. It then shows an excluded, received or
 * disabled overlay, chosen from the gacha's view state and the item's status string. Clicks on the
 * card and on the reward's info button are re-sent as OnClick with the reward id and as OnInfo
 * with its content info. The received overlay can also be hidden or animated in on request, and
 * Dispose releases the listener subscriptions registered with DisposeWith.
 */
using System;
using BattleMechs.Client.Message.Gacha.Lottery;
using BattleMechs.Client.Message.Gacha.Reward;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using WWR.UI.Components;
using Object = UnityEngine.Object;

namespace MVCS.View.Gacha.Lottery.Widgets {
    // любое изменение делаем для LuckyGacha(без приставки Monopoly) - если это касается монополии, изменения нужно
    // будет испольнить и для монополии.
    // диктует это обстоятельство - связь анимационных состояний и ссылок на атрибуты
    // аниматора не через id.
    public class GachaRewardItem : LinkItemRenderer<LuckyGachaRewardData>, IDisposable {
        /// <summary>
        /// Hash of the state played when the received overlay animates in.
        /// </summary>
        private static readonly int ReceivedAnimaton = Animator.StringToHash("do-receive");

        /// <summary>
        /// Last data passed to SetData. The click listeners read it when the click happens, so they
        /// report the item currently shown.
        /// </summary>
        private LuckyGachaRewardData _data;

        public readonly Signal<ContentItemInfo> OnInfo = new Signal<ContentItemInfo>();
        public readonly Signal<string> OnClick = new Signal<string>();

        public GachaRewardItem() {
        }

        /// <summary>
        /// Each view property resolves its link key on every access instead of caching the
        /// component.
        /// </summary>
        private Button Button {
            get { return GetComponent<Button>(string.Empty); }
        }

        private Image MainItemBack {
            get { return GetComponent<Image>("#mainItemBack"); }
        }

        private TintSwitcher RarityBack {
            get { return GetComponent<TintSwitcher>("#rarityBack"); }
        }

        public GameObject ExcludedState {
            get { return GetGameObject("#excludedState"); }
        }

        public GameObject ReceivedState {
            get { return GetGameObject("#receivedState"); }
        }

        public CanvasGroup ReceivedStateAlpha {
            get { return GetComponent<CanvasGroup>("#receivedState"); }
        }

        public Animator ReceivedStateAnimator {
            get { return GetComponent<Animator>("#receivedState"); }
        }

        public GameObject DisabledState {
            get { return GetGameObject("#disabledState"); }
        }


        public GameUI.UI_3._0.CommonLinks.ContentItemInfoRenderer Reward {
            get { return RequireLinks<GameUI.UI_3._0.CommonLinks.ContentItemInfoRenderer>(string.Empty); }
        }

        protected override void OnInitialize() {
            base.OnInitialize();
            // Subscriptions are tied to this object with DisposeWith and are released in Dispose.
            Reward.InfoButton.May(x => x.onClick.MapListener(() => OnInfo.Dispatch(_data.Message.ContentItemInfo))
                .DisposeWith(this));
            Button.May(x => x.onClick.MapListener(() => OnClick.Dispatch(_data.Message.Id)).DisposeWith(this));
        }

        /// <summary>
        /// Data is stored first because both FillData and SetStateView read _data.
        /// </summary>
        public override void SetData(LuckyGachaRewardData data) {
            _data = data;

            FillData();


            SetStateView();
        }

        void FillData() {
            var message = _data.Message;
            var info = message.ContentItemInfo;

            // The main-item background image is enabled only when the message marks the main
            // reward.
            MainItemBack.May(x => {
                var mainReward = message.IsMainReward;
                x.enabled = mainReward;
                return mainReward;
            });
            RarityBack.SetTint(message.Rarity);
            Reward.SetData(info);
        }

        void SetStateView() {
            // Example: in Run with status DROPPED, the received overlay shows and the other two
            // hide. In ExcludeItems the same item shows no overlay, because only EXCLUDED turns
            // one on there. Any other view state leaves the overlays as they were.
            switch(_data.GachaViewState) {
                case LuckyGachaViewState.ExcludeItems:
                    ExcludedState.TrySetActive(_data.Status == "EXCLUDED");
                    ReceivedState.TrySetActive(false);
                    DisabledState.TrySetActive(false);
                    break;
                case LuckyGachaViewState.FirstRun:
                case LuckyGachaViewState.Run:
                    ExcludedState.TrySetActive(false);
                    ReceivedState.TrySetActive(_data.Status == "DROPPED");
                    DisabledState.TrySetActive(_data.Status == "EXCLUDED");
                    break;
            }
        }

        public void HideRecevedState() {
            ReceivedState.TrySetActive(false);
        }

        /// <summary>
        /// Alpha is zeroed before the overlay is activated, so it starts invisible when the
        /// do-receive state begins. Nothing happens when the received-state object is missing.
        /// </summary>
        public void PlayRecevedAnimation() {
            if(ReceivedState != null) {
                ReceivedStateAlpha.alpha = 0;
                ReceivedState.TrySetActive(true);
                ReceivedStateAnimator.Play(ReceivedAnimaton);
            }
        }

        /// <summary>
        /// Used by the owning card to disable the info button while the reward is face down.
        /// </summary>
        public void SetInfoInteractable(bool isInteractable) {
            Reward.InfoButton.interactable = (isInteractable);
        }

        public void Dispose() {
            DisposeSyntax.DisposeBy(this);
        }
    }
}
