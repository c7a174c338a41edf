/*
 * Checks TilesShowRules.IsVisibleFor by filling a fresh asset's private rule list through
 * reflection, as serialized asset data would. Each rule pairs a tile id with a default, either
 * HIDE_NEVER or HIDE_ALWAYS, and a list of language codes that flip that default for the tile. A
 * tile with no rule at all is reported hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Game.Inbox.UI;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
	/// <summary>
	/// Which news tiles a player sees, by the rules asset's serialized rules and the player's
	/// language.
	/// </summary>
	[Collection("Engine")]
	public class NewsTileRulesTests
	{
		public NewsTileRulesTests()
		{
			EngineLoop.Reset();
		}

		// Fills the asset's serialized rules, as the asset file would.
		private static TilesShowRules Rules(params (string tile, TileShowRule rule, string[] exceptions)[] rules)
		{
			var asset = ScriptableObject.CreateInstance<TilesShowRules>();
			// Rule is a private nested type, so its type, list and fields are reached by
			// reflection. Renaming tileId, rule, exceptions or _rules breaks this helper at run
			// time, not at compile time.
			Type ruleType = typeof(TilesShowRules).GetNestedType("Rule", BindingFlags.NonPublic);
			var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ruleType));
			foreach (var r in rules)
			{
				// Passing true lets Activator use a non-public constructor.
				object rule = Activator.CreateInstance(ruleType, true);
				ruleType.GetField("tileId").SetValue(rule, r.tile);
				ruleType.GetField("rule").SetValue(rule, r.rule);
				ruleType.GetField("exceptions").SetValue(rule, new List<string>(r.exceptions));
				list.Add(rule);
			}
			// Overwrites whatever _rules held with the built list, so only the rules given here
			// apply.
			typeof(TilesShowRules).GetField("_rules", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(asset, list);
			return asset;
		}

		[Fact]
		public void ATileShownToAllIsHiddenOnlyForItsExceptions()
		{
			TilesShowRules rules = Rules(("youtube", TileShowRule.HIDE_NEVER, new[] { "zh" }));

			Assert.True(rules.IsVisibleFor("youtube", "en"));
			// zh is the only exception, so the tile shown to everyone is hidden only for zh.
			Assert.False(rules.IsVisibleFor("youtube", "zh"));
		}

		[Fact]
		public void ATileHiddenFromAllIsShownOnlyForItsExceptionsAndUnknownTilesAreHidden()
		{
			TilesShowRules rules = Rules(("vk", TileShowRule.HIDE_ALWAYS, new[] { "ru" }));

			Assert.True(rules.IsVisibleFor("vk", "ru"));
			Assert.False(rules.IsVisibleFor("vk", "en"));
			// facebook has no rule at all and comes back hidden, the same as a HIDE_ALWAYS tile
			// without exceptions.
			Assert.False(rules.IsVisibleFor("facebook", "en"));
		}
	}
}
