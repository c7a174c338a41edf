/*
 * Passes an icon key and a GameObject to ChangeIconById. Every shard currency shares the key
 * "shards"; other currencies use their ToString text.
 */
using Game.Shards;
using UnityEngine;

public static class SpriteUtils
{
	public static void SetSprite(string key, GameObject icon)
	{
		ChangeIconById.Change(key, icon);
	}

	public static void SetCurrencySprite(Price.CurrencyType type, GameObject icon)
	{
		ChangeIconById.Change(type.IsShard() ? "shards" : type.ToString(), icon);
	}
}
