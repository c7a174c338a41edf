/*
 * Builds two lookups from server data: which entities each shard id targets and at what count, and
 * per-shard sell prices, SKUs and visual keys. CreateEntitiesMap and CreateConfigsMap are
 * independent, and each replaces its property with a freshly built result. A property stays null
 * until its method has run. Each method reads whatever the static services and Player data hold at
 * call time.
 */
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Message;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace Game.Shards
{
    public class ShardsConfig
    {
        public const string ShardsIconKey = "shards";
        public const string AggregatedShardsIconKey = "AggregatedShards";

        public List<ShardEntityMapInfo> ShardsEntitiesMap { get; private set; }

        public ShardsConfigsMap ConfigsMap { get; private set; }

        public void CreateEntitiesMap()
        {
            var map = new List<ShardEntityMapInfo>();
            var mechs = ShopMechsService.GetServerMechTypes();
            var equipment = EquipmentAdapter.GetServerEquipmentTypes();

            // Items with a null or empty shardPrice have no shard and are left out of the map.
            var mechsWithShards = mechs.Where(x => !x.shardPrice.IsNullOrEmpty());
            var equipmentWithShards = equipment.Where(x => !x.shardPrice.IsNullOrEmpty());
            // Mechs are added before equipment, so if both add the same class id under one shard,
            // the mech's count is kept and the equipment entry only logs a warning.
            MapShardsWithEntitiesList(map, mechsWithShards);
            MapShardsWithEntitiesList(map, equipmentWithShards);

            ShardsEntitiesMap = map;
        }

        public void CreateConfigsMap()
        {
            var prices = new List<ShardSellPriceMapInfo>();
            var skus = new List<ShardSkuMapInfo>();
            var visuals = new List<ShardVisualAssetsInfo>();

            var shardsInfoMessage = Player.serverCustomParamsData.ShardsInfoMessage;
            // With no message or no list, all three lists stay empty and ConfigsMap is still
            // built.
            if (shardsInfoMessage != null && shardsInfoMessage.List != null)
            {
                var shardsInfoList = shardsInfoMessage.List;
                foreach (var shardInfo in shardsInfoList)
                {
                    var sellPrice = new Price(shardInfo.SellPriceSoft, shardInfo.SellPriceHard, 0, 0);
                    // The three lists are filled in the same order, so entry n of each describes
                    // the same shard.
                    prices.Add(new ShardSellPriceMapInfo(shardInfo.Id, sellPrice));
                    // The SKU list is copied, so the stored list does not share the message's
                    // collection.
                    skus.Add(new ShardSkuMapInfo(shardInfo.Id, new List<string>(shardInfo.SkuList)));
                    visuals.Add(new ShardVisualAssetsInfo(shardInfo.Id, shardInfo.IconKey, shardInfo.LocaleKey));
                }
            }
            ConfigsMap = new ShardsConfigsMap(prices, skus, visuals);
        }
        
        private void MapShardsWithEntitiesList<T>(List<ShardEntityMapInfo> container, IEnumerable<T> items) where T : FullTypeMessage
        {
            foreach (var item in items)
            {
                // Only the first shardPrice entry is used; its id picks the shard and its value
                // becomes the required count.
                var info = item.shardPrice.First();
                var targetShardId = info.id;
    
                // A linear search reuses an existing entry for the shard; otherwise a new one is
                // created and appended.
                var mapInfo = container.FirstOrDefault(x => x.ShardId == targetShardId);
                if (mapInfo == null)
                {
                    mapInfo = new ShardEntityMapInfo(info.id);
                    container.Add(mapInfo);
                }

                mapInfo.AddTargetEntity(item.id, info.value);
            }
        }
    }

    public class ShardsConfigsMap
    {
        public ShardsConfigsMap(List<ShardSellPriceMapInfo> prices, List<ShardSkuMapInfo> skus, List<ShardVisualAssetsInfo> visuals)
        {
            Prices = prices;
            Skus = skus;
            Visuals = visuals;
        }
        public List<ShardSellPriceMapInfo> Prices { get; private set; }
        public List<ShardSkuMapInfo> Skus { get; private set; }
        public List<ShardVisualAssetsInfo> Visuals { get; private set; }
    }
}
