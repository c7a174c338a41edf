/*
 * Owns the shard configuration and answers shard questions: which store SKUs sell a shard, its
 * sell price, its display name and icon. It also sends shard sales to the server. Begin builds the
 * entity map and the configs map, and every lookup reads those maps, so Begin must run first. Name
 * and icon lookups prefer the per-shard visuals config and fall back to the shard's first entity
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.Info.Entities;
using BattleMechs.Client.Message;
using static BattleMechs.Client.RestApiClient;
using Game.Core;
using Game.Localization;
using Solvovel.App.Utils.Extensions;

namespace Game.Shards
{
	public class ShardsService : Service
	{
		private readonly ShardsConfig _configs;

		public ShardsService()
		{
			_configs = new ShardsConfig();
		}

		public IEnumerable<ShardEntityMapInfo> ShardsEntitiesMap => _configs.ShardsEntitiesMap;

		public bool ShardsEnabled => Player.serverCustomParamsData.ShardsFeatureEnabled;

		public override void Begin()
		{
			base.Begin();
			
			_configs.CreateEntitiesMap();
			_configs.CreateConfigsMap();
		}

		/// <summary>
		/// True when at least one SKU for the shard is currently sellable, as filtered by
		/// GetShardSkus.
		/// </summary>
		public bool IsShardPurchaseable(string shardId)
		{
			var skus = GetShardSkus(shardId);
			return !skus.IsNullOrEmpty();
		}

		/// <summary>
		/// Merges SKUs from every config entry with this shard id. It keeps only products that
		/// exist, are not disabled by the server and are available from the store. An unknown shard
		/// gives an empty list, not null.
		/// </summary>
		public List<string> GetShardSkus(string shardId)
		{
			var shardsConfigsMap = _configs.ConfigsMap;
			var result = new List<string>();

			foreach (var shardSkuMapInfo in shardsConfigsMap.Skus)
			{
				if (shardSkuMapInfo.ShardId != shardId)
				{
					continue;
				}

				foreach (var sku in shardSkuMapInfo.Skus)
				{
					var product = MoneyController.ProductBySku(sku);
					if (product != null && !product.DisabledByServer && product.AvailableFromStore)
						result.Add(sku);
				}
			}

			return result;
		}

		public ShardSkuMapInfo GetShardBySku(string sku)
		{
			var shardsConfigsMap = _configs.ConfigsMap;
			return shardsConfigsMap.Skus.FirstOrDefault(x => x.Skus.Contains(sku));
		}

		public ShardEntityMapInfo GetShardInfo(string shardId)
		{
			return _configs.ShardsEntitiesMap.FirstOrDefault(x => x.ShardId == shardId);
		}

		/// <summary>
		/// Walks the shard map in its order, not the set's, and returns UNDEFINED when no shard
		/// currency is in the set.
		/// </summary>
		public Price.CurrencyType GetFirstShardCurrencyFromSet(HashSet<Price.CurrencyType> currencies)
		{
			foreach (var shardId in _configs.ShardsEntitiesMap)
			{
				var shardCurrency = Price.CurrencyType.Generic(shardId.ShardId);
				if (currencies.Contains(shardCurrency))
				{
					return shardCurrency;
				}
			}

			return Price.CurrencyType.UNDEFINED;
		}

		public Price GetShardServerInfo(string shardId)
		{
			var shardsConfigsMap = _configs.ConfigsMap;
			// First throws when no price entry matches the shard id, unlike the FirstOrDefault
			// lookups here.
			return shardsConfigsMap.Prices.First(x => x.ShardId == shardId).SellPrice;
		}

		public string GetLocalizedName(string shardId, bool upperCase = false)
		{
			var shardsConfigsMap = _configs.ConfigsMap;
			var visuals = shardsConfigsMap.Visuals.FirstOrDefault(x => x.ShardId == shardId);

			if (visuals != null && !string.IsNullOrEmpty(visuals.LocaleKey))
			{
				return Localization.Localization.GetText(visuals.LocaleKey, upperCase);
			}

			var shard = GetShardInfo(shardId);
			if (shard != null)
			{
				var name = LocalizationUtils.GetLocalizedName(shard.FirstEntityClassId);
				return upperCase ? name.ToUpper() : name;
			}

			return String.Empty;
		}

		public string GetIconKey(string shardId)
		{
			var shardsConfigsMap = _configs.ConfigsMap;
			var visuals = shardsConfigsMap.Visuals.FirstOrDefault(x => x.ShardId == shardId);

			if (visuals != null && !string.IsNullOrEmpty(visuals.IconKey))
			{
				return visuals.IconKey;
			}

			var shard = GetShardInfo(shardId);
			return shard != null ? shard.FirstEntityClassId : string.Empty;
		}

		/// <summary>
		/// On success the response is applied to the wallet before the callback runs; on any
		/// failure the callback gets null, so callers must handle null.
		/// </summary>
		public Holder SellShard(string shardId, long count, Action<SellResponse> callback)
		{
			IdWithLong request = new IdWithLong
			{
				id = shardId,
				value = count
			};

			return ShardsResource.SellShards(request,
				response =>
				{
					MenuContext.Wallet.Apply(response);
					callback.Invoke(response);
				},
				(status, code, message) =>
				{
					callback.Invoke(null);
				});
		}
	}
}
