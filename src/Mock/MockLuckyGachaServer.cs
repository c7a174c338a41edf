/*
 * Simulates a board-style ("MONOPOLY") gacha server. Each instance builds 50 template containers
 * once. The first read of CurrentSettings deep-copies them into live state, and callers only ever
 * receive further copies of it. OpenContainer moves a container's marker by 1-5 cells and returns
 * the cell reward plus a lap reward when a lap boundary is crossed. It also raises prices through
 * an open counter shared by all instances. Both OpenContainer and ResetGacha report balances
 * computed on a copy of the wallet, so the wallet itself is not changed here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Game.Core;
using Newtonsoft.Json.Utilities;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using static BattleMechs.Client.RestApiClient;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using BattleMechs.Mock;
using static Price;
using Random = System.Random;

namespace Mock
{
	public class MockLuckyGachaServer : IMockGachaServer
	{
		#region public

		public GachaClientSettings CurrentSettings
		{
			// Lazily cloned, so edits to the live state never reach the templates that ResetGacha
			// restores from.
			get { return _currentSettings ?? (_currentSettings = Clone(_oringinSettings)); }
		}

		public GachaClientSettings GetGachaContainers(string happeningId)
		{
			// Hands out a further copy, so callers cannot change the live containers.
			return Clone(CurrentSettings);
		}

		public PlayerRewardMessage OpenContainer(GachaOpenMessage requestData)
		{
			var userCurrencyStorage = Game.Core.MenuContext.Wallet.Currencies;
			// copying money
            var storageCurrenciesCopy = new Dictionary<CurrencyType, long>(userCurrencyStorage.Money);
			var container = CurrentSettings.Gachas.Find(x => x.Id == requestData.ContainerId);
			// The container must exist, since Find returns null for an unknown id and the next
			// access would throw.
			var rewards = container.Rewards;

			// The lap is taken from the stored CurrentPosition before the move. With 57 cells and
			// 3 laps (19 cells each), position -1 or 18 gives lap 0 and 19 gives lap 1.
			var lap = CalculateCurrentLap(container);
			
			// Подвинули метку монополии
			container.Monopoly.CurrentPosition += _random.Next(1, 6);
			var newPos = container.Monopoly.CurrentPosition;
			var maxLap = container.Monopoly.LapRewards.Count;
			
			// Если пользователь дошел до или переступил порог циклов, то ставим метку на конец или начало цикла с учетом расстояния.
			if (container.Monopoly.CurrentPosition >= rewards.Count)
			{
				var lapLen = rewards.Count / maxLap;
				// Past the board end the index folds into the last lap. With 57 cells and 3 laps,
				// position 59 gives 19*2 + 59 % 19 = 38 + 2 = 40. CurrentPosition itself keeps 59,
				// only the picked index is folded.
				newPos = (lapLen*(maxLap-1)) + (newPos % lapLen);
			}

			var gachaRewardMessages = new Collection<GachaRewardMessage> {rewards[newPos]};

			var newLap = CalculateCurrentLap(container);

			// если произошло переключение на новый цикл (не на последний случайный)
			if (newLap > lap)
			{
				// Clamped so that a lap count of 3 or more from unfolded positions still picks the
				// last lap reward, index 2.
				var currentLap = Mathf.Min(lap, maxLap-1);
				gachaRewardMessages.Add(container.Monopoly.LapRewards[currentLap]);
			}
			
			
			// Static, so the count spans every container and every instance for the life of the
			// process.
			_numReceived++;

			var openPrice = (CurrencyCount)container.OpenPrice;

			// copied money manipulations
			storageCurrenciesCopy[openPrice.CurrencyType] -= openPrice.Count;
			
			// After the first open the next open costs 10 + 10*1 = 20, after the second 30. The
			// reset price is multiplied by the same running count.
			container.OpenPrice.value = 10 + 10 * _numReceived;
			container.ResetPrice.value *= _numReceived;

			var rewardMessage = CreateRewardMessage(storageCurrenciesCopy, gachaRewardMessages, container);
			
			return rewardMessage;
		}

		int CalculateCurrentLap(GachaContainerSettings container)
		{
			// Both counts come from integer division, so with 57 cells and 3 lap rewards each lap
			// is 19 cells. A position of -1 divides to 0, because C# truncates toward zero.
			var lapsTotal = container.Monopoly.LapRewards.Count; // Сколько наград за круг
			var cellsByLap = container.Rewards.Count/lapsTotal; // Сколько клеток в одном круге
			return container.Monopoly.CurrentPosition /cellsByLap; // Текущая позиция деленное на клетки - получается количество кругов
		}
		
		public PlayerRewardMessage ResetGacha(string containerId)
		{
			var userCurrencyStorage = Game.Core.MenuContext.Wallet.Currencies;

            var storageCurrenciesCopy = new Dictionary<CurrencyType, long>(userCurrencyStorage.Money);
			// Reads the backing field directly, so it relies on CurrentSettings having been read
			// before.
			var container = _currentSettings.Gachas.Find(x => x.Id == containerId);
			var resetCoast = (CurrencyCount)container.ResetPrice;
			storageCurrenciesCopy[resetCoast.CurrencyType] -= resetCoast.Count;

			var origContainer = _oringinSettings.Gachas.Find(x => x.Id == containerId);
			
			var containerIndex = _currentSettings.Gachas.FindIndex(x => x.Id == containerId);
			// Puts a fresh copy of the template in the same list slot, so the marker returns to -1
			// and both prices return to 10. The shared open counter is not reset, so the next open
			// is still priced from it.
			_currentSettings.Gachas[containerIndex] = Clone(origContainer);

			// A null reward list keeps Rewards unset in the reply, which carries only balances and
			// the restored container.
			var rewardMessage = CreateRewardMessage(storageCurrenciesCopy, null, origContainer);
			
			return rewardMessage;
		}

		#endregion

		#region private

		static readonly Random _random = new Random();
		static string[] _rarityStrings = { "NORMAL", "RARE", "SELDOM", "UNUSUAL" };

		/// <summary>
		/// The values are rolled once at type initialization, so they stay fixed for the whole run.
		/// It relies on _random and _rarityStrings being declared above it, since static
		/// initializers run in text order. PREMIUM values are days in milliseconds, e.g. Next(1, 3)
		/// gives 86,400,000 or 172,800,000. The list holds 28 entries; the repeated EQUIP lines are
		/// separate objects.
		/// </summary>
		static readonly List<GachaRewardMessage> AvailableRewards = new List<GachaRewardMessage>
		{
			CreateReward("HARD", "CURRENCY", _random.Next(10, 25)),
			CreateReward("HARD", "CURRENCY", _random.Next(25, 100)),
			CreateReward("HARD", "CURRENCY", _random.Next(100, 400)),
			CreateReward("HARD", "CURRENCY", _random.Next(400, 1020)),
			CreateReward("SOFT", "CURRENCY", _random.Next(100, 500)),
			CreateReward("SOFT", "CURRENCY", _random.Next(500, 7500)),
			CreateReward("SOFT", "CURRENCY", _random.Next(7500, 20000)),
			CreateReward("SOFT", "CURRENCY", _random.Next(20000, 100000)),
			CreateReward("SOFT", "CURRENCY", _random.Next(100000, 1000000)),
			CreateReward("GACHA_TOKEN_RED", "CURRENCY", _random.Next(10, 50)),
			CreateReward("GACHA_TOKEN_RED", "CURRENCY", _random.Next(50, 100)),
			CreateReward("GACHA_TOKEN_RED", "CURRENCY", _random.Next(100, 150)),
			CreateReward("GACHA_TOKEN_BLUE", "CURRENCY", _random.Next(10, 50)),
			CreateReward("GACHA_TOKEN_BLUE", "CURRENCY", _random.Next(50, 100)),
			CreateReward("GACHA_TOKEN_BLUE", "CURRENCY", _random.Next(100, 150)),
			CreateReward("PREMIUM", "PREMIUM", 24*60*60*1000 * _random.Next(1, 3)),
			CreateReward("PREMIUM", "PREMIUM", 24*60*60*1000 * _random.Next(3, 7)),
			CreateReward("PREMIUM", "PREMIUM", 24*60*60*1000 * _random.Next(7, 10)),
			CreateReward("Natasha_V1", "MECH", 1),
			CreateReward("Leo_V1", "MECH", 1),
			CreateReward("SURA-F_Pinata_V1", "EQUIP", 1),
			CreateReward("SM_NORICUM_V1", "EQUIP", 1),
			CreateReward("SURA-F_Pinata_V1", "EQUIP", 1),
			CreateReward("SM_NORICUM_V1", "EQUIP", 1),
			CreateReward("SURA-F_Pinata_V1", "EQUIP", 1),
			CreateReward("SM_NORICUM_V1", "EQUIP", 1),
			CreateReward("SURA-F_Pinata_V1", "EQUIP", 1),
			CreateReward("SM_NORICUM_V1", "EQUIP", 1)
		};

		static GachaRewardMessage CreateReward(string itemId, string type, long value)
		{
			var reward = new GachaRewardMessage
			{
				Status = "AVAILABLE",
				ContentItemInfo = new ContentItemInfo {Type = type, Id = itemId, Value = value},
				Rarity =  _rarityStrings.GetRandomWithSeed(),
			};
			return reward;
		}

		static int _numReceived = 0;


		/// <summary>
		/// Null until CurrentSettings is first read.
		/// </summary>
		GachaClientSettings _currentSettings;

		readonly GachaClientSettings _oringinSettings = new GachaClientSettings()
		{
			Gachas = CreateContainer(50),
		};

		static Collection<GachaContainerSettings> CreateContainer(int numContainers)
		{
			var containers = new Collection<GachaContainerSettings>();
			for (var i = 0; i < numContainers; i++)
			{
				var container = new GachaContainerSettings
				{
					Id = i.ToString(),
					Name = "Container name " + i,
					ExcludeCount = 0,
					FromTime = MockTimeProvider.Now - 1000*60*20,
					ToTime = MockTimeProvider.Now + 1000*60*_random.Next(10, 20),
					OpenPrice = new IdWithLong {id = "HARD", value = 10},
					ResetPrice = new IdWithLong {id = "HARD", value = 10},
					GachaViewType = "MONOPOLY",
					ShowInCarousel = true,
					Monopoly = new MonopolyContainerSettings
					{
						CurrentPosition = -1,
						LapRewards = GenerateNewRewards(3)
					},
					LotteryStyleId = "DEFAULT"
				};
				
				// Gives 3 * 19 = 57 cells, a whole multiple of the lap count, which the lap
				// arithmetic above depends on.
				container.Rewards = GenerateNewRewards(container.Monopoly.LapRewards.Count*19);
				var reward = container.Rewards.GetRandomWithSeed();
				// One cell is flagged as the main reward, and its item id is written into the
				// description.
				reward.IsMainReward = true;
				container.Description = "Reward is: " + reward.ContentItemInfo.Id;

				containers.Add(container);
			}
			return containers;
		}

		private static string GenerateId()
		{
			return Guid.NewGuid().ToString("N");
		}

		static Collection<GachaRewardMessage> GenerateNewRewards(int numRewards)
		{
			var response = new Collection<GachaRewardMessage>();
			// Draws without replacement from a working copy and refills it when empty. For 57
			// cells that is all 28 entries twice, then one more, so no item repeats within a run
			// of 28 draws.
			var availableRewardCopy = new List<GachaRewardMessage>(AvailableRewards);
			for (var i = 0; i < numRewards; i++)
			{
				var source = availableRewardCopy.GetRandomWithSeed();
				availableRewardCopy.Remove(source);
				// Cloning keeps the shared AvailableRewards entries unchanged when each drawn item
				// gets its own 32-hex-digit GUID id.
				source = Clone(source);
				source.Id = GenerateId();
				response.Add(source);
				if (availableRewardCopy.IsNullOrEmpty())
				{
					availableRewardCopy = new List<GachaRewardMessage>(AvailableRewards);
				}
			}
			return response;
		}

		public static T Clone<T>(T reward)
		{
			// Deep copy by round trip: AbstractResource.Serialize produces text that XmlSerializer
			// reads back into a new object graph of type T.
			var serialized = AbstractResource.Serialize(reward);
			var serializer = new XmlSerializer(typeof (T));
			using (var reader = new StringReader(serialized))
			using (var xmlReader = XmlReader.Create(reader))
			{
				return (T) serializer.Deserialize(xmlReader);
			}
		}

		private static PlayerRewardMessage CreateRewardMessage(Dictionary<CurrencyType, long> userCurrencyStorage,
			Collection<GachaRewardMessage> reward, GachaContainerSettings container)
		{
			var newCurrencyStorage = new PlayerRewardMessage
			{
				hardCount = (int)userCurrencyStorage[CurrencyType.HARD],
				softCount = userCurrencyStorage[CurrencyType.SOFT],
				Shards = (Collection<IdWithLong>)userCurrencyStorage.Map(x => new IdWithLong{id = x.Key.ToString(), value = x.Value}, new Collection<IdWithLong>()),
			};
			if (reward != null)
			{
				newCurrencyStorage.Rewards = Clone(reward);
			}
			// The container is cloned so the reply does not share objects with the server's live
			// or template state.
			newCurrencyStorage.OverrideContainer = Clone(container);
			return newCurrencyStorage;
		}

		#endregion

	}
}
