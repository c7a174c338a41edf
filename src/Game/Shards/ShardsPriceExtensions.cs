/*
 * Price helpers that walk the configured shard map in its own order. Each helper turns a shard id
 * into a generic currency and reads that currency's amount from the price. A shard counts as
 * present only when its amount is above zero.
 */
using System.Linq;
using BattleMechs.Client.Api.Info;
using BattleMechs.Client.Message;
using static BattleMechs.Client.RestApiClient;
using Game.Core;

namespace Game.Shards
{
	public static class ShardsPriceExtensions
	{
		public static bool HasShards(this Price price)
		{
			return PlayerContext.ShardsService.ShardsEntitiesMap.Select(shard => price.Get(Price.CurrencyType.Generic(shard.ShardId))).Any(amount => amount > 0);
		}
		
		/// <summary>
		/// Returns the first present shard in map order; with none present, or an empty map, it
		/// returns false and the default currency.
		/// </summary>
		public static bool TryGetShard(this Price price, out Price.CurrencyType existingCurrency)
		{
			foreach (ShardEntityMapInfo shard in PlayerContext.ShardsService.ShardsEntitiesMap)
			{
				var currencyType = Price.CurrencyType.Generic(shard.ShardId);
				var amount = price.Get(currencyType);
				if (amount <= 0)
				{
					continue;
				}

				existingCurrency = currencyType;
				return true;
			}

			existingCurrency = default(Price.CurrencyType);
			return false;
		}
		
		/// <summary>
		/// Same search as TryGetShard, but it throws when no shard amount is positive.
		/// </summary>
		public static Price.CurrencyType GetShard(this Price price)
		{
			foreach (var shard in PlayerContext.ShardsService.ShardsEntitiesMap)
			{
				var currencyType = Price.CurrencyType.Generic(shard.ShardId);
				var amount = price.Get(currencyType);
				if (amount <= 0)
				{
					continue;
				}

				return currencyType;
			}

			throw new System.Exception("No shards found at price");
		}

		public static bool IsShard(this Price.CurrencyType type)
		{
			return PlayerContext.ShardsService.GetShardInfo(type.TypeId) != null;
		}
	}
}
