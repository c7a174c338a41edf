/*
 * Maps a currency type, given as an enum or as a string parsed by Price.CurrencyTypeByString, to
 * its localized display name. Hard, soft and influence currencies use fixed localization keys, the
 * four token types share one key, and shard types are named by the shards service.
 */
using Game.Core;
using Game.Localization;
using Game.Shards;
using UnityEngine;

public static class CurrencyLocalizationUtils
{
	public static string GetLocalizedName(string type, bool upperCase = false)
	{
		return GetLocalizedName(Price.CurrencyTypeByString(type), upperCase);
	}

	public static string GetLocalizedName(Price.CurrencyType type, bool upperCase = false)
	{
		if (type == Price.CurrencyType.HARD)
		{
			return Localization.GetText("HC", upperCase);
		}

		if (type == Price.CurrencyType.SOFT)
		{
			return Localization.GetText("Money", upperCase);
		}

		if (type == Price.CurrencyType.INFLUENCE)
		{
			return Localization.GetText("inbox/news/item/influence_title", upperCase);
		}

		//gacha 
		if (type == Price.CurrencyType.GACHA_TOKEN_BLUE || type == Price.CurrencyType.GACHA_TOKEN_GREEN || type == Price.CurrencyType.GACHA_TOKEN_RED || type == Price.CurrencyType.JULY4_TOKEN)
		{
			return Localization.GetText("events/currency/tokens", upperCase);
		}

		if (type.IsShard())
		{
			// The shard name is always requested with upperCase false, whatever the caller passed.
			return PlayerContext.ShardsService.GetLocalizedName(type.TypeId, false);
		}

		// Any other type yields an empty string rather than null.
		return string.Empty;
	}
}
