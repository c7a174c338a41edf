/*
 * Answers gacha requests locally. Each supported call waits on a coroutine-based delay, one second
 * by default, and then resolves a promise. The data comes from a mock gacha server, the
 * winners-log generator or the injected player service. Three calls throw NotSupportedException at
 * once instead of returning a promise.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using BattleMechs.Client.Message.Festival;
using Mock;
using MVCS.Services.Player;
using Solvovel.App.Utils;
using RSG;
using System;
using System.Collections;
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using BattleMechs.Client.Message.Chest;

namespace BattleMechs.RestClient.Mock
{
	public class MockGachaResource : MonoBehaviour, IGachaResource
	{
		[Inject]
		private IPlayerService _mockPlayerService;

		private MockWinnersLogServer _mockWinnersLogServer = new MockWinnersLogServer();

		private Dictionary<string, IMockGachaServer> _servers = new Dictionary<string, IMockGachaServer>
		{
			{"PERMANENT_GACHA", new MockPermanentGachaServer()},
			{"LUCKY_SPIN", new MockLuckyGachaServer()},
		};

		public IPromise<GachaClientSettings> GetGachas(string id)
		{
			return Async().Then(() =>
			{
				var response = GetServer(id).GetGachaContainers(id);
				return Promise<GachaClientSettings>.Resolved(response);
			});
		}

		public IPromise<PlayerRewardMessage> OpenGachaContainer(GachaOpenMessage requestData)
		{
			// Count is clamped to at least 1 on the caller's own request object, and this happens
			// before the delay. A request with a count of 0 or less therefore opens one container
			// and comes back with Count set to 1.
			requestData.Count = Mathf.Max(requestData.Count, 1);

			return Async().Then(() =>
			{
				var response = GetServer(requestData.HappeningId).OpenContainer(requestData);
				return Promise<PlayerRewardMessage>.Resolved(response);
			});
		}

		public IPromise<AllRareDropMessage> GetGachaWinnersLog()
		{
			return Async().Then(() =>
			{
				var response = _mockWinnersLogServer.GenerateRanodomResponse();
				return Promise<AllRareDropMessage>.Resolved(response);
			});
		}

		public IPromise<PlayerRewardMessage> ResetGachaContainer(string presetType, string containerId)
		{
			return Async().Then(() =>
			{
				var response = GetServer(presetType).ResetGacha(containerId);
				return Promise<PlayerRewardMessage>.Resolved(response);
			});
		}

		public IPromise<AllRewardMessage> GetRewardHistory()
		{
			return Async().Then(() =>
			{
				var messages = new AllRewardMessage
				{
					items = new Collection<RewardItemMessage> { new RewardItemMessage() { deltaHard = 100, rarity = Rarity.COMMON } }
				};
				return Promise<AllRewardMessage>.Resolved(messages);
			});
		}

		/// <summary>
		/// The exception is thrown synchronously at the call rather than as a rejected promise, so
		/// promise Catch handlers never see it.
		/// </summary>
		public IPromise<RareItemsDropMessage> GetRareDropLog()
		{
			throw new NotSupportedException();
		}

		public IPromise<AllRewardMessage> GetRewardHistoryById(string id)
		{
			throw new NotSupportedException();
		}

		public IPromise<GarageBadgesSettings> GetHappeningSettings()
		{
			return Async().Then(() =>
			{
				// This value is read after the delay, so it reflects whatever the player service
				// holds when the wait ends, not at call time.
				var response = _mockPlayerService.CustomParams.GarageBadgesSettings;
				return Promise<GarageBadgesSettings>.Resolved(response);
			});
		}

		public IPromise<List<FestivalInfoMessage>> GetFestivalInfoMessage()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// WaitForSeconds follows Time.timeScale. The delay stretches while the game is slowed and
		/// does not finish while timeScale is 0.
		/// </summary>
		private IPromise Async(float waitTime = 1f)
		{
			return Wait(waitTime).AsPromise();
		}

		private IEnumerator Wait(float waitTime)
		{
			yield return new WaitForSeconds(waitTime);
		}

		private IMockGachaServer GetServer(string happeningId)
		{
			return _servers["LUCKY_SPIN"];
		}
	}
}
