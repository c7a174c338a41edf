// The banks' products and rows and the league's division rewards, set on the screens and rows the
// other tables build (GameHost.Content.Screens.cs): the products each bank lists by their SKUs (the
// ones the money controller's catalogue names), the bank's mode tabs, the points of a row's small
// loader, and the rows of the league's reward labels.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public sealed partial class GameHost
	{
		private const string ClanProductRow = "UI/InfoElements/BankClanProductInfoElement";

		private static void BankProducts()
		{
			// The bank's gold packs; its tabs of gold and silver, each its mode.
			Component bank = Loaded<GameUI.BankScreenPart>("UI/Screens/Bank");
			SetPath(bank, "_goldProductsSku", new List<string> { "gold_100_for_99c.com.solvovel.wwr", "gold_500_for_499c.com.solvovel.wwr", "gold_1200_for_999c.com.solvovel.wwr",
				"gold_2500_for_1999c.com.solvovel.wwr", "gold_6500_for_4999c.com.solvovel.wwr", "gold_14000_for_9999c.com.solvovel.wwr" });
			SetPath(bank, "bankModeTabController.tabButtons", Tabs(2));
			// The clanmate's bank: the gold packs for a clanmate, then its premium; the festival's, the
			// snowflake packs for a clanmate, each in a clan product's row.
			Component clanmate = Loaded<GameUI.BankClanmateScreenPart>("UI/Screens/BankClanmate");
			SetPath(clanmate, "_clanGoldProductsSku", new List<string> { "clanmate_gold_100_for_99c.com.solvovel.wwr", "clanmate_gold_500_for_499c.com.solvovel.wwr",
				"clanmate_gold_1200_for_999c.com.solvovel.wwr", "clanmate_gold_2500_for_1999c.com.solvovel.wwr", "clanmate_gold_6500_for_4999c.com.solvovel.wwr",
				"clanmate_gold_14000_for_9999c.com.solvovel.wwr" });
			SetPath(clanmate, "_clanPremiumProductsSku", new List<string> { "clanmate_premium_for_499c.com.solvovel.wwr" });
			Component festival = Loaded<GameUI.BankClanmateFestivalScreenPart>("UI/Screens/BankFestival");
			SetPath(festival, "_productsSku", new List<string> { "flakes_for_clanmate_small_amount.com.solvovel.wwr", "flakes_for_clanmate_medium_amount.com.solvovel.wwr",
				"flakes_for_clanmate_large_amount.com.solvovel.wwr" });
			SetPath(festival, "bankInfoPanel.defaultInfoElementPrefab", Resources.Load<GameObject>(ClanProductRow));
			// A row's small loader, shown while its purchase waits, steps through its three points.
			foreach (string row in new[] { "BankInfoElement", "BankSCInfoElement", "BankPremiumInfoElement", "BankClanProductInfoElement", "BankClanPremiumInfoElement" })
				for (int i = 0; i < 3; i++)
					SetPath(Loaded<GameUI.BankInfoElement>("UI/InfoElements/" + row), "loader._points", new Part("UnityEngine.UI.Image"));
		}

		// The division's rewards (silver, gold and research points): a row of each in each of the
		// league's reward blocks, its label the field's (the row hides when its reward is none).
		private static void LeagueRewards()
		{
			Component challenge = Loaded<GameUI.LeagueChallengeElement>("UI/Screens/League");
			foreach (string field in new[] { "_rewardSc", "_rewardHc", "_rewardWp" })
				Set(challenge, field, new[] { "_nothingReward", "_challengeReward" }
					.Select(block => (UnityEngine.UI.Text)Built(BlankChild(BlankChild((GameObject)ValueAt(challenge, block), field), "value"), "UnityEngine.UI.Text")).ToArray());
		}
	}
}
