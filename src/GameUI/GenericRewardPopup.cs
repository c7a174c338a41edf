/*
 * Displays one reward popup: the reward renderer, a rarity-tinted glow, an optional particle
 * effect chosen by reward type and, for shard rewards, a progress bar with a collect button.
 * Callers create it from the prefab with Create and fill it with a public Setup overload. They may
 * set the last-reward text with Localize, then call Show or ShowAndHide; the builder methods
 * return the popup for chaining. Closing runs OnHided, which destroys the popup and then calls the
 * stored close action. Collecting shards dispatches a signal whose completion callback is also
 * OnHided.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha.Reward;
using MVCS.View.Gacha.Lottery.Widgets;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Game;
using Game.Localization;
using Game.Shards;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using WWR.UI.Components;
using Extensions = Scripts.Utils.Extensions;
using Core = Game.Core;

namespace GameUI {
    public class GenericRewardPopup : MonoBehaviour {
        #region EntityEffect

        [Serializable]
        public class EffectEntity {
            /// <summary>
            /// Reward type string that selects this effect.
            /// </summary>
            public string Id;
            public GameObject Effect;
        }

        #endregion

        #region MEMBERS

        [Header("Animations")]
        [SerializeField]
        private Animator _anim;

        [SerializeField]
        private TintSwitcher _glowImage;

        [SerializeField]
        private GameObject _renewGacha;

        [SerializeField]
        private GameObject _backBlocker;

        [SerializeField]
        private Text _lastRewardText;

        [Header("FX")]
        [SerializeField]
        private Transform _particleRoot;

        [SerializeField]
        private List<EffectEntity> _effects;

        /// <summary>
        /// Effect instance created in Setup; it has no parent until Show or ShowAndHide moves it
        /// under _particleRoot.
        /// </summary>
        private GameObject _particle;
        private Action _closeAction;
        private readonly LinkNode _ = new LinkNode();
        private float _animationTime;
        /// <summary>
        /// Shard info filled only for SHARD rewards; the collect handler sends it with the signal.
        /// </summary>
        private ShardEntityMapInfo _shard;
        private bool _wasShown;
        /// <summary>
        /// Sound chosen from rarity in Setup and played by Show.
        /// </summary>
        private UISounds _sound;
        public const string GachaPrefabPath = "UI/ListElements/GenericRewardPopup";
        private const string AnalitycsSource = "GachaRewardPopup";

        #endregion

        #region PROPERTIES

        private ShardProgressLinks ShardProgress { get { return _.RequireLinks<ShardProgressLinks>("#shardsProgress"); } }
        private ButtonLinks CollectShardButton { get { return _.RequireLinks<ButtonLinks>("#collectShardButton"); } }
        private ButtonLinks ConfirmButton { get { return _.RequireLinks<ButtonLinks>("#confirmButton"); } }
        private GameUI.UI_3._0.CommonLinks.ContentItemInfoRenderer Reward { get { return _.RequireLinks<GameUI.UI_3._0.CommonLinks.ContentItemInfoRenderer>("#reward"); } }

        #endregion

        #region MONOBEHAVIOUR

        private void Awake() {
            _.SetRoot(transform);

            CollectShardButton.OnClick.MapListener(CollectShardHandler).DisposeWith(this);
            ShardProgress.DisposeWith(this);
        }

        private void OnDestroy() {
            this.DisposeBy();
        }

        public static GenericRewardPopup Create(Transform parent) {
            var handle = UIUtils.InstantinateElement(GachaPrefabPath).GetComponent<GenericRewardPopup>();
            // Passing false keeps the prefab's local layout under the new parent instead of its
            // world position.
            handle.gameObject.transform.SetParent(parent, false);
            return handle;
        }

        public GenericRewardPopup Setup(GachaRewardMessage receivedRewardReward, bool isLastReward, Action onCloseAction) {
            Setup(receivedRewardReward.ContentItemInfo, receivedRewardReward.Rarity, isLastReward);
            // Stored after the shared setup; OnHided calls it once the popup has been destroyed.
            _closeAction = onCloseAction;
            return this;
        }

        /// <summary>
        /// The defaults describe a normal, non-final reward with no close callback.
        /// </summary>
        public GenericRewardPopup Setup(ContentItemInfo contentInfo, Action onCloseAction = null, string rarity = "NORMAL", bool isLastReward = false) {
            Setup(contentInfo, rarity, isLastReward);
            _closeAction = onCloseAction;
            return this;
        }

        /// <summary>
        /// Allows a chain such as Create(parent).Setup(info).Localize(text).Show().
        /// </summary>
        public GenericRewardPopup Localize(string lastRewardText) {
            _lastRewardText.text = lastRewardText;
            return this;
        }

        #endregion

        public void Show() {
            _anim.SetTrigger("Show");
            // A reward type without an effect entry has no particle; _particle is only created when
            // one matched.
            if (_particle != null) _particle.transform.SetParent(_particleRoot, false);
            UISoundsController.instance.PlaySound(_sound);
        }

        public void ShowAndHide() {
            // Unlike Show, this plays no reward sound.
            _anim.SetTrigger("ShowHide");
            if (_particle != null) _particle.transform.SetParent(_particleRoot, false);
        }
        
        /// <summary>
        /// Shard collect button handler
        /// </summary>
        private void CollectShardHandler() {
            // The effect is removed before the collect flow, which ends by calling OnHided.
            Destroy(_particle);
            Core.MenuContext.CollectShardedEntitySignal.Dispatch(_shard, AnalitycsSource, () => OnHided());
        }

        public void OnOkButtonClick() {
            Hide();          
        }

        /// <summary>
        /// Called by clicking on background panel also
        /// </summary>
        public void OnHided() {
            // Destroy takes effect at the end of the frame, so the close action still runs within
            // this call.
            Destroy(gameObject);
            _closeAction.SafeInvoke();
        }

        private void Hide() {
            // Only starts the hide animation; the popup stays in place until OnHided runs.
            _anim.SetTrigger("Hide");
        }

        private void Setup(ContentItemInfo reward, string rarity, bool isLastReward) {
            ConfirmButton.Label.text = Localization.GetText("events/general/reward/ok", true);
            // Hidden by default; UpdateShardProgress sets its state for shard rewards.
            CollectShardButton.SetVisible(false);
            _backBlocker.TrySetActive(true);
            // The renew gacha control appears only when this is the final reward of a series.
            _renewGacha.TrySetActive(isLastReward);
            Reward.SetData(reward);
            var isShardType = reward.Type == "SHARD";
            isShardType.May(() => UpdateShardProgress(reward));
            // Uses the first effect whose Id equals the reward type; with no match, no particle is
            // created.
            var animatedPrefab = _effects.Find(x => x.Id == reward.Type).May(x => x.Effect);
            var selectedColor = _glowImage.SetTint(rarity, "NORMAL");
            animatedPrefab.May(() => RunRewardEffect(animatedPrefab, selectedColor));
            // Any rarity other than SELDOM, including NORMAL, plays the normal reward sound.
            _sound = rarity == "SELDOM" ? UISounds.INT_GACHA_REWARD_SELDOM : UISounds.INT_GACHA_REWARD_NORMAL;
        }

        private void RunRewardEffect(GameObject effectPrefab, Color selectedColor) {
            _particle = Instantiate(effectPrefab);
            // The particles take the glow tint so their color matches the rarity.
            SetColorForParticleEffect(_particle, selectedColor);
        }

        /// <summary>
        /// Datalayer of elements
        /// </summary>
        /// <param name="reward">Contains id of shard(EntityMapInfoId) and count</param>
        private void UpdateShardProgress(ContentItemInfo reward) {
            _shard = Core.PlayerContext.ShardsService.GetShardInfo(reward.Id);
            var currency = Price.CurrencyType.Generic(_shard.ShardId);
            var currentCount = Core.MenuContext.Wallet.GetCurrencyCount(currency);
            // The current count is the wallet balance of the shard's generic currency.
            ShardProgress.ActivateState(new ShardRewardInfo {
                Icon = Core.PlayerContext.ShardsService.GetIconKey(_shard.ShardId),
                CurrentCount = currentCount,
                RequireCount = _shard.GetRequiredCount(_shard.FirstEntityClassId)
            });

            var requiredShardsToCollect = _shard.GetRequiredCount(_shard.FirstEntityClassId);
            // For example, 30 held of 50 required gives false, and 60 of 50 gives true.
            var canCollect = currentCount >= requiredShardsToCollect;
            // UpdateShardButtons is passed along with the required count and sets the button
            // texts.
            CollectShardButton.ActivateState(canCollect, requiredShardsToCollect, UpdateShardButtons);
        }

        private void UpdateShardButtons(long requiredShardsToCollect) {
            var info = LocalizationUtils.GetShardInfoDialogData(_shard.ShardId);
            var collectText = Localization.GetFormattedText("events/general/reward/shards_get", info.Name);
            CollectShardButton.Label.TrySetText(collectText);
            CollectShardButton.Value.TrySetText(requiredShardsToCollect.ToString());
            // When shards are shown, the confirm button becomes the skip choice.
            ConfirmButton.Label.TrySetText(Localization.GetText("events/general/reward/shards_skip", true));
        }

        private void SetColorForParticleEffect(GameObject parent, Color color) {
            var particleEffect = parent.GetComponentInChildren<UIParticleEffect>();
            particleEffect.May(x => x.SetColor(color));
        }

    }
}
