/*
 * Simulates the permanent gacha with four chest containers (bronze, silver, golden and bonus)
 * priced at 10, 20, 30 and 0 red tokens. Each container holds seven identical rewards of 1000 soft
 * currency. Opening advances a shared bonus progress that turns into a gold chest every tenth
 * open. Unlike the lucky server, the settings object is handed out live, not copied, and reset is
 * not supported.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Mock;
using static Price;
using Solvovel.App.Utils.Extensions;

namespace Mock
{
	public class MockPermanentGachaServer : IMockGachaServer
	{
		private readonly GachaClientSettings _gachaSettings;

		public MockPermanentGachaServer()
		{
			_gachaSettings = new GachaClientSettings
			{
				PermaGachaBonusSettings = new PermaGachaBonusSettings
				{
					GoldChests = 0,
					ProgressCurrent = 0,
					ProgressLimit = 10
				},
				Gachas = new Collection<GachaContainerSettings>
				{
					GeneratePermagachaContainer("1", "BRONZE", new CurrencyCount(CurrencyType.GACHA_TOKEN_RED, 10)),
					GeneratePermagachaContainer("2", "SILVER", new CurrencyCount(CurrencyType.GACHA_TOKEN_RED, 20)),
					GeneratePermagachaContainer("3", "GOLDEN", new CurrencyCount(CurrencyType.GACHA_TOKEN_RED, 30)),
					GeneratePermagachaContainer("4", "BONUS", new CurrencyCount(CurrencyType.GACHA_TOKEN_RED, 0))
				}
			};
		}

		public static GachaContainerSettings GeneratePermagachaContainer(string id, string type, CurrencyCount openPrice)
		{
			var container = new GachaContainerSettings
			{
				Id = id,
				ChestType = type,
				FromTime = MockTimeProvider.Now - 1000*60*20,
				ToTime = MockTimeProvider.Now + 1000*60*10,
				OpenPrice = new IdWithLong {id = openPrice.CurrencyType.ToString(), value = openPrice.Count},
				Items = new List<RewardItemMessage>
				{
					CreateReward(),
					CreateReward(),
					CreateReward(),
					CreateReward(),
					CreateReward(),
					CreateReward(),
					CreateReward()
				}
			};
			return container;
		}

		public GachaClientSettings GetGachaContainers(string happeningId)
		{
			// The live object is returned, so callers see and share later progress changes.
			return _gachaSettings;
		}

		public PlayerRewardMessage OpenContainer(GachaOpenMessage requestData)
		{
			var settings = _gachaSettings.PermaGachaBonusSettings;
			settings.ProgressCurrent++;
			// Progress wraps at the limit of 10: after nine opens it is 9, the tenth makes it 10,
			// which resets it to 0 and raises GoldChests to 1.
			if (settings.ProgressCurrent >= settings.ProgressLimit)
			{
				settings.ProgressCurrent = 0;
				settings.GoldChests++;
			}

			// An unknown container id makes Find return null and this line throw.
			var rewardItemMessage = _gachaSettings.Gachas.Find(x => x.Id == requestData.ContainerId).Items.GetRandom();


			var response = new PlayerRewardMessage
			{
				permaGachaBonusSettings = settings,
				softCount = 1000,
				items = new Collection<RewardItemMessage>{rewardItemMessage},
			};

			return response;
		}

		public static RewardItemMessage CreateReward()
		{
			return new RewardItemMessage{deltaSoft = 1000};
		}

		public PlayerRewardMessage ResetGacha(string containerId)
		{
			throw new NotSupportedException();
		}
	}
}
