/*
 * UI helpers on ShardsService. The sprite and name overloads all funnel into the shard-id
 * versions. The sprite version shows the icon object before it assigns the sprite for the icon
 * key. The name version writes the localized name in its default casing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.Shards
{
	public static class ShardsServiceExtensions
	{
		public static void SetSpriteForShard(this ShardsService service, string shardId, Image iconImage)
		{
			SetSpriteForShard(service, shardId, iconImage.gameObject);
		}

		public static void SetSpriteForShard(this ShardsService service, ShardEntityMapInfo shard, GameObject icon)
		{
			SetSpriteForShard(service, shard.ShardId, icon);
		}

		public static void SetSpriteForShard(this ShardsService service, string shardId, GameObject icon)
		{
			icon.gameObject.SetActive(true);
			// The key is empty when the shard has neither a visuals icon nor entity info.
			var iconKey = service.GetIconKey(shardId);
			SpriteUtils.SetSprite(iconKey, icon);
		}

		public static void SetShardLocalizedName(this ShardsService service, Text text, ShardEntityMapInfo shard)
		{
			SetShardLocalizedName(service, text, shard.ShardId);
		}

		public static void SetShardLocalizedName(this ShardsService service, Text text, string shardId)
		{
			text.text = service.GetLocalizedName(shardId);
		}

		public static bool IsMechShard(this ShardsService service, string shardId)
		{
			var shardInfo = service.GetShardInfo(shardId);
			return IsMechShard(service, shardInfo);
		}

		public static bool IsMechShard(this ShardsService service, ShardEntityMapInfo shardInfo)
		{
			// A missing shard info or an empty first entity id counts as not a mech; otherwise
			// GarageUtils.IsMech decides.
			if (shardInfo == null) return false;
			var entityId = shardInfo.FirstEntityClassId;
			return !string.IsNullOrEmpty(entityId) && GarageUtils.IsMech(entityId);
		}
	}
}
