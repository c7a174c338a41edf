/*
 * Shows the count of one shard currency, chosen from optional-resource messages. The panel starts
 * with UNDEFINED, so it stays hidden until a message names a shard currency. That message chooses
 * the currency, points the icon animator at it and shows its count. The plus button is hidden on
 * construction and shown later only if that shard can be bought and the settings allow it.
 */
using System.Collections.Generic;
using Game.Core;
using static Price;

namespace GameUI
{
    public class ShardsSubPanel : BaseSubPanel
    {
        /// <summary>
        /// UNDEFINED means no shard has been chosen, and IsAvailable stays false until a message
        /// sets one.
        /// </summary>
        private CurrencyType _shardCurrency = CurrencyType.UNDEFINED;

        public override void Construct()
        {
            base.Construct();
            // Hidden whatever WithPlusBtn says, overriding the base visibility step, until a
            // message finds the shard purchaseable.
            PlusButton.gameObject.SetActive(false);
        }

        protected override void Subscribe()
        {
            // Player events rerun ActivateIfPossible, which recomputes visibility from the
            // settings and the chosen shard; for an optional panel this hides it until the next
            // message.
            Player.playerParamsChangedEvent += ActivateIfPossible;
            Player.playerLevelUpEvent += ActivateIfPossible;
            base.Subscribe();
        }

        protected override void Unsubscribe()
        {
            Player.playerParamsChangedEvent -= ActivateIfPossible;
            Player.playerLevelUpEvent -= ActivateIfPossible;
            base.Unsubscribe();
        }

        protected override void OnResourcePanelMessage(HashSet<CurrencyType> currencies)
        {
            // Replaced by every message, so a later message can switch which shard is shown.
            _shardCurrency = Game.Core.PlayerContext.ShardsService.GetFirstShardCurrencyFromSet(currencies);

            if(IsAvailable)
                RouteCurrencyToAnimator();

            // The base call runs after the currency is set, so its Contains check tests the chosen
            // shard.
            base.OnResourcePanelMessage(currencies);

            if (IsAvailable)
            {
                SetCountForCurrencies(MenuContext.Wallet.GetCurrencyCount(_shardCurrency));
                bool isShardPurchaseable = Game.Core.PlayerContext.ShardsService.IsShardPurchaseable(_shardCurrency.TypeId);
                PlusButton.gameObject.SetActive(isShardPurchaseable && _settings.WithPlusBtn);
            }
        }

        public override void OnPlusClick()
        {
            base.OnPlusClick();
            ShardsBankPopup.Create(_shardCurrency.TypeId);
        }

        protected override bool IsAvailable
        { get { return _shardCurrency != CurrencyType.UNDEFINED; } }

        protected override CurrencyType GetCurrencyType()
        {
            return _shardCurrency;
        }
    }
}
