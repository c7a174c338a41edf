/*
 * Shows progress toward a garage entity whose price is paid in shards. Setup hides the panel for
 * prices that are not shards; otherwise it stores the ids and refreshes. While enabled, the panel
 * listens for wallet-shard mail and refreshes on its own currency. Refresh does nothing until a
 * shard id has been set.
 */
using System;
using System.Globalization;
using Game.Mail;
using Game.Shards;

namespace GameUI
{
    using UnityEngine;
    using UnityEngine.UI;
    using Game.Core;
    using Scripts.Utils;
    using System.Linq;

    public class ShardsGarageBlockPanel : MonoBehaviour, IMailSubscriber<WalletShardsChangedMailMessage>
    {
        [SerializeField]
        private Slider _progressSlider;

        [SerializeField]
        private Text _currentShardsText;

        [SerializeField]
        private Text _totalShardsText;

        private string _shardId;

        private string _entityClassId;

        public void Setup(Price price, string entityClassId)
        {
            Price.CurrencyType shard;
            var priceIsShard = price.TryGetShard(out shard);

            if(priceIsShard == false)
            {
                gameObject.SetActive(false);
                return;
            }

            // Activating here runs OnEnable, which refreshes with the previous or empty id. The
            // ids are set afterwards, and Refresh below runs with the new values.
            gameObject.SetActive(true);

            _entityClassId = entityClassId;
            _shardId = shard.TypeId;

            Refresh();
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        public void OnInventoryButtonClicked()
        {
            UIScreen.Show(ScreensManager.Screens.Inventory);
        }

        public void MailReceived(WalletShardsChangedMailMessage message)
        {
            if (message.CurrencyId.TypeId != _shardId)
                return;

            Refresh();
        }

        private void Fill(ShardEntityMapInfo shard, string entityClassId)
        {
            // LINQ First throws if the entity is not in this shard's entity list.
            var chosenEntity = shard.Entities.First(x => x == entityClassId);
            var requiredEntityCount = shard.GetRequiredCount(chosenEntity);
            var currentCount = MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.Generic(shard.ShardId));

            _totalShardsText.text = "/" + requiredEntityCount;
            _currentShardsText.text = currentCount.ToString(CultureInfo.InvariantCulture);
            // For example, 12 owned out of 40 required sets the slider to 0.3.
            _progressSlider.value = currentCount / (float)requiredEntityCount;
        }

        private void OnEnable()
        {
            MailMessenger.Subscribe(this);
            Refresh();
        }

        private void OnDisable()
        {
            // Unsubscribing on disable means changes made while hidden are picked up by the
            // Refresh in OnEnable.
            MailMessenger.Unsubscribe(this);
        }

        private void Refresh()
        {
            if (_shardId.IsNullOrEmpty())
                return;

           var shardInfo = PlayerContext.ShardsService.GetShardInfo(_shardId);
           Fill(shardInfo, _entityClassId);
        }
    }
}
