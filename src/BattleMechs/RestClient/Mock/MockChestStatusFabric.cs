/*
 * Builds fixed chest-status responses for regular and battle chests, filled with hand-picked
 * league, status and honor values. Generate and GenerateBattleChests are the entry points. They
 * call GenerateRewardMessages and GenerateBattleChestInfoMessages for the per-league lists. Every
 * list entry gets its own GenerateContentItemInfos call, so no two entries share a contents
 * collection and each holds freshly rolled amounts. PlayerContext.ShardsService must be available
 * whenever a generator runs, because its shard map is read on every contents call.
 */
namespace BattleMechs.RestClient.Mock
{
	public class MockChestStatusFabric
	{
		public static Client.Message.Chest.RegularChestStatusMessage Generate()
		{
			var message = new Client.Message.Chest.RegularChestStatusMessage();
			// Regular chest state is 2 of 5 filled. ServerDeltaTime is the current server time
			// plus 14,400,000 (4*60*60*1000, four hours when counted in milliseconds), which makes
			// it a moment four hours ahead rather than a duration.
			message.RegularChestInfoLite = new Client.Message.Chest.RegularChestInfoLite
			{
				ChestType = "GOLD",
				CurrentCount = 2,
				Capacity = 5,
				ServerDeltaTime = ServerTimeUtils.currentServerTime + (long)(4 * 60 * 60 * 1000)
			};

			message.ChestRewardMessages = GenerateRewardMessages();
			return message;
		}

		public static Client.Message.Chest.BattleChestStatusMessage GenerateBattleChests()
		{
			var message = new Client.Message.Chest.BattleChestStatusMessage();
			// 104 honor lies between the GOLD (100) and DIAMOND (200) thresholds set in
			// GenerateBattleChestInfoMessages. The chest statuses there are written out by hand
			// and are not derived from this value.
			message.CurrentHonor = 104;
			message.BattleChestInfoMessages = GenerateBattleChestInfoMessages();
			// Only the first honor source is unacquired. The acquired ones add up to 10 + 50 + 5 =
			// 65.
			message.HonorRewards = new Client.Message.Collection<Client.Message.Chest.BattleHonorRewardInfo>
			{
				new Client.Message.Chest.BattleHonorRewardInfo
				{
					Acquired = false,
					Honor = 15,
					RewardType = "BATTLE_WIN"
				},
				new Client.Message.Chest.BattleHonorRewardInfo
				{
					Acquired = true,
					Honor = 10,
					RewardType = "FOR_BATTLE_IN_SQUAD"
				},
				new Client.Message.Chest.BattleHonorRewardInfo
				{
					Acquired = true,
					Honor = 50,
					RewardType = "FOR_POSITION_BY_BEACONS"
				},
				new Client.Message.Chest.BattleHonorRewardInfo
				{
					Acquired = true,
					Honor = 5,
					RewardType = "FOR_POSITION_BY_DAMAGE"
				}
			};

			// There are seven reward entries, and SILVER and GOLD each appear twice. The third
			// entry has LimitReward true and sets neither league nor VideoAdRewards, so those
			// fields keep their default values.
			message.ChestRewards = new Client.Message.Collection<Client.Message.Chest.BattleChestRewardMessage>
			{
				new Client.Message.Chest.BattleChestRewardMessage
				{
					AcquiredRewards = GenerateContentItemInfos(),
					LeagueDivision = 1,
					LeagueType = "SILVER",
					LimitReward = false,
					VideoAdRewards = GenerateContentItemInfos()
				},
				new Client.Message.Chest.BattleChestRewardMessage
				{
					AcquiredRewards = GenerateContentItemInfos(),
					LeagueDivision = 1,
					LeagueType = "GOLD",
					LimitReward = false,
					VideoAdRewards = GenerateContentItemInfos()
				},
				new Client.Message.Chest.BattleChestRewardMessage
				{
					AcquiredRewards = GenerateContentItemInfos(),
					LimitReward = true
				},
				new Client.Message.Chest.BattleChestRewardMessage
				{
					AcquiredRewards = GenerateContentItemInfos(),
					LeagueDivision = 1,
					LeagueType = "RECRUIT",
					LimitReward = false,
					VideoAdRewards = GenerateContentItemInfos()
				},
				new Client.Message.Chest.BattleChestRewardMessage
				{
					AcquiredRewards = GenerateContentItemInfos(),
					LeagueDivision = 1,
					LeagueType = "BRONZE",
					LimitReward = false,
					VideoAdRewards = GenerateContentItemInfos()
				},
				new Client.Message.Chest.BattleChestRewardMessage
				{
					AcquiredRewards = GenerateContentItemInfos(),
					LeagueDivision = 1,
					LeagueType = "SILVER",
					LimitReward = false,
					VideoAdRewards = GenerateContentItemInfos()
				},
				new Client.Message.Chest.BattleChestRewardMessage
				{
					AcquiredRewards = GenerateContentItemInfos(),
					LeagueDivision = 1,
					LeagueType = "GOLD",
					LimitReward = false,
					VideoAdRewards = GenerateContentItemInfos()
				},
			};
			return message;
		}

		/// <summary>
		/// Eight league entries run in ascending order, each with a four-hour duration (14,400,000)
		/// and 10 shards. The first three are OPENED, GOLD is CURRENT and every league after it is
		/// BLOCKED.
		/// </summary>
		public static Client.Message.Collection<Client.Message.Chest.ChestRewardMessage> GenerateRewardMessages()
		{
			var messageSet = new Client.Message.Collection<Client.Message.Chest.ChestRewardMessage>();
			messageSet.Add(new Client.Message.Chest.ChestRewardMessage
			{
				Duration = (long)(4 * 60 * 60 * 1000),
				LeagueType = "RECRUIT",
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "OPENED"
			});
			messageSet.Add(new Client.Message.Chest.ChestRewardMessage
			{
				Duration = (long)(4 * 60 * 60 * 1000),
				LeagueType = "BRONZE",
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "OPENED"
			});
			messageSet.Add(new Client.Message.Chest.ChestRewardMessage
			{
				Duration = (long)(4 * 60 * 60 * 1000),
				LeagueType = "SILVER",
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "OPENED"
			});
			messageSet.Add(new Client.Message.Chest.ChestRewardMessage
			{
				Duration = (long)(4 * 60 * 60 * 1000),
				LeagueType = "GOLD",
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "CURRENT"
			});
			messageSet.Add(new Client.Message.Chest.ChestRewardMessage
			{
				Duration = (long)(4 * 60 * 60 * 1000),
				LeagueType = "DIAMOND",
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "BLOCKED"
			});
			messageSet.Add(new Client.Message.Chest.ChestRewardMessage
			{
				Duration = (long)(4 * 60 * 60 * 1000),
				LeagueType = "EXPERT",
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "BLOCKED"
			});
			messageSet.Add(new Client.Message.Chest.ChestRewardMessage
			{
				Duration = (long)(4 * 60 * 60 * 1000),
				LeagueType = "MASTER",
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "BLOCKED"
			});
			messageSet.Add(new Client.Message.Chest.ChestRewardMessage
			{
				Duration = (long)(4 * 60 * 60 * 1000),
				LeagueType = "CHAMPION",
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "BLOCKED"
			});
			return messageSet;
		}

		/// <summary>
		/// RequiredHonor climbs from 5 to 1,000,000 across eight leagues. The first four are
		/// CURRENT and the other four are BLOCKED.
		/// </summary>
		public static Client.Message.Collection<Client.Message.Chest.BattleChestInfoMessage> GenerateBattleChestInfoMessages()
		{
			var messageSet = new Client.Message.Collection<Client.Message.Chest.BattleChestInfoMessage>();
			messageSet.Add(new Client.Message.Chest.BattleChestInfoMessage
			{
				LeagueType = "RECRUIT",
				LeagueDivision = 1,
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "CURRENT",
				RequiredHonor = 5
			});
			messageSet.Add(new Client.Message.Chest.BattleChestInfoMessage
			{
				LeagueType = "BRONZE",
				LeagueDivision = 1,
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "CURRENT",
				RequiredHonor = 20
			});
			messageSet.Add(new Client.Message.Chest.BattleChestInfoMessage
			{
				LeagueType = "SILVER",
				LeagueDivision = 1,
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "CURRENT",
				RequiredHonor = 50
			});
			messageSet.Add(new Client.Message.Chest.BattleChestInfoMessage
			{
				LeagueType = "GOLD",
				LeagueDivision = 1,
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "CURRENT",
				RequiredHonor = 100
			});
			messageSet.Add(new Client.Message.Chest.BattleChestInfoMessage
			{
				LeagueType = "DIAMOND",
				LeagueDivision = 1,
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "BLOCKED",
				RequiredHonor = 200
			});
			messageSet.Add(new Client.Message.Chest.BattleChestInfoMessage
			{
				LeagueType = "EXPERT",
				LeagueDivision = 1,
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "BLOCKED",
				RequiredHonor = 400
			});
			messageSet.Add(new Client.Message.Chest.BattleChestInfoMessage
			{
				LeagueType = "MASTER",
				LeagueDivision = 1,
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "BLOCKED",
				RequiredHonor = 1000
			});
			// Unlike the other seven entries, CHAMPION leaves LeagueDivision unset, so it keeps
			// the type's default.
			messageSet.Add(new Client.Message.Chest.BattleChestInfoMessage
			{
				LeagueType = "CHAMPION",
				ShardsDelta = 10,
				Contents = GenerateContentItemInfos(),
				Status = "BLOCKED",
				RequiredHonor = 1000000
			});
			return messageSet;
		}

		/// <summary>
		/// Rolls one contents list: one SHARD item per entry in the shard map, followed by SOFT and
		/// HARD currency. With an empty map, the list holds only the two currency items.
		/// </summary>
		public static Client.Message.Collection<Client.Message.Gacha.Reward.ContentItemInfo> GenerateContentItemInfos()
		{
			var result = new Client.Message.Collection<Client.Message.Gacha.Reward.ContentItemInfo>();
			var shardsService = Game.Core.PlayerContext.ShardsService;
			foreach (var item in shardsService.ShardsEntitiesMap)
			{
				// The int overload of UnityEngine.Random.Range excludes its upper bound. Shard
				// amounts therefore fall in 10..24, soft currency in 25..99 and hard currency in
				// 100..399.
				result.Add(CreateReward(item.ShardId, "SHARD", UnityEngine.Random.Range(10, 25)));
			}
			result.Add(CreateReward("SOFT", "CURRENCY", UnityEngine.Random.Range(25, 100)));
			result.Add(CreateReward("HARD", "CURRENCY", UnityEngine.Random.Range(100, 400)));
			return result;
		}

		/// <summary>
		/// Wraps an id, a type and an amount in a ContentItemInfo. The int from Random.Range widens
		/// to long implicitly.
		/// </summary>
		private static Client.Message.Gacha.Reward.ContentItemInfo CreateReward(string itemId, string type, long value)
		{
			return new Client.Message.Gacha.Reward.ContentItemInfo
			{
				Type = type,
				Id = itemId,
				Value = value
			};
		}
	}
}
