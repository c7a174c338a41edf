/*
 * Status builds a status with chests at 50, 100 and 150 honor marked opened, closed and blocked,
 * two chest rewards, and the honor rewards it is given. Steps keeps calling TryGetNextAddition
 * until it returns null. The garage and post-combat scenarios each turn a status into a
 * BattleChestHonorWrapper, and the tests check its cap, its honor difference and the steps in
 * order. ChestRewardSortingHelper sorts its list in place.
 */
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using BattleMechs.Client.Message.Gacha.Reward;
using MVCS.Services.Chests;
using MVCS.Services.Chests.BattleChestHelpers;
using MVCS.View.Chest.Battle;
using Xunit;

namespace Tests.Menu
{
	// The rules the chest jobs rest on: how a battle chest status turns into the honor steps the
	// garage and the post-combat screen show, and the order chest rewards are listed in.
	[Collection("Engine")]
	public class ChestRuleTests
	{
		private static BattleChestStatusMessage Status(int currentHonor, params BattleHonorRewardInfo[] honorRewards)
		{
			var status = new BattleChestStatusMessage
			{
				CurrentHonor = currentHonor,
				BattleChestInfoMessages = new Collection<BattleChestInfoMessage>
				{
					new BattleChestInfoMessage { RequiredHonor = 50, Status = "OPENED" },
					new BattleChestInfoMessage { RequiredHonor = 100, Status = "CLOSED" },
					new BattleChestInfoMessage { RequiredHonor = 150, Status = "BLOCKED" },
				},
				ChestRewards = new Collection<BattleChestRewardMessage>
				{
					new BattleChestRewardMessage { LeagueType = "first" },
					new BattleChestRewardMessage { LeagueType = "second" },
				},
				HonorRewards = new Collection<BattleHonorRewardInfo>(),
			};
			status.HonorRewards.AddRange(honorRewards);
			return status;
		}

		private static List<HonorAddition> Steps(BattleChestHonorWrapper wrapper)
		{
			var steps = new List<HonorAddition>();
			for (HonorAddition step = wrapper.TryGetNextAddition(); step != null; step = wrapper.TryGetNextAddition())
				steps.Add(step);
			return steps;
		}

		[Fact]
		public void GarageHonorOverTheLastChestThatIsNotBlockedWrapsAround()
		{
			// With 130 honor, the highest chest that is not blocked needs 100, so the cap is 100.
			// The 30 above it is shown as a single step from 30 to 30 with no reward.
			BattleChestHonorWrapper wrapper = new BattleChestGarageScenario().ConvertChestHonorToAdditions(Status(130));
			List<HonorAddition> steps = Steps(wrapper);

			Assert.Equal(100, wrapper.MaxAvailableHonor);
			Assert.Equal(30, wrapper.HonorDiff);
			HonorAddition only = Assert.Single(steps);
			Assert.Equal(30, only.FromHonor);
			Assert.Equal(30, only.ToHonor);
			Assert.Null(only.Reward);
		}

		[Fact]
		public void GarageHonorWithEveryChestBlockedIsShownUnwrapped()
		{
			BattleChestStatusMessage status = Status(40);
			status.BattleChestInfoMessages.ForEach(info => info.Status = "BLOCKED");

			BattleChestHonorWrapper wrapper = new BattleChestGarageScenario().ConvertChestHonorToAdditions(status);

			// With every chest blocked the cap is 0, and the 40 honor is shown as it stands.
			Assert.Equal(0, wrapper.MaxAvailableHonor);
			HonorAddition only = Assert.Single(Steps(wrapper));
			Assert.Equal(40, only.ToHonor);
		}

		[Fact]
		public void PostCombatReplayStartsBeforeTheBattleAndOpensAChestAtTheCap()
		{
			var won = new BattleHonorRewardInfo { Acquired = true, Honor = 30 };
			var notWon = new BattleHonorRewardInfo { Acquired = false, Honor = 70 };

			// Only the acquired reward counts, so the replay starts at 120 − 30 = 90 and the 70
			// not won is left out. The second step reaches the 100 cap, carrying the won reward
			// and chest reward "first". The count then restarts at 0 with "second" and runs on to
			// 20.
			BattleChestHonorWrapper wrapper = new BattleChestPostcombatScenario()
				.ConvertChestHonorToAdditions(Status(120, won, notWon));
			List<HonorAddition> steps = Steps(wrapper);

			Assert.Equal(100, wrapper.MaxAvailableHonor);
			Assert.Equal(30, wrapper.HonorDiff);
			Assert.Equal(new[] { "90-90", "90-100", "0-0", "0-20" }, steps.Select(s => s.FromHonor + "-" + s.ToHonor));
			Assert.Same(won, steps[1].HonorReward);
			Assert.Equal(new[] { null, "first", "second", null }, steps.Select(s => s.Reward == null ? null : s.Reward.LeagueType));
		}

		[Fact]
		public void PostCombatStartAtTheCapBeginsFromZeroAndReplaysTheOverflow()
		{
			var won = new BattleHonorRewardInfo { Acquired = true, Honor = 10 };

			// Starting from 130 − 10 = 120, which is already past the 100 cap, the replay begins
			// at 0 and ends at the 30 left above the cap.
			List<HonorAddition> steps = Steps(new BattleChestPostcombatScenario()
				.ConvertChestHonorToAdditions(Status(130, won)));

			Assert.Equal("0-0", steps[0].FromHonor + "-" + steps[0].ToHonor);
			Assert.Equal(30, steps.Last().ToHonor);
		}

		[Fact]
		public void ChestRewardsListCurrenciesInTheirFixedOrderAndOtherItemsAfter()
		{
			var rewards = new List<ContentItemInfo>
			{
				new ContentItemInfo { Id = "GACHA_TOKEN_RED" },
				new ContentItemInfo { Id = "MECH_X" },
				new ContentItemInfo { Id = "HARD" },
				new ContentItemInfo { Id = "SOFT" },
			};

			ChestRewardSortingHelper.SortReward(rewards);

			// The three currencies come first in a fixed order whatever their input order, and
			// other items come after them.
			Assert.Equal(new[] { "SOFT", "HARD", "GACHA_TOKEN_RED", "MECH_X" }, rewards.Select(r => r.Id));
		}
	}
}
