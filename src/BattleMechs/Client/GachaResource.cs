/*
 * Fetches and acts on gacha containers, their drop and reward history, and happening or festival
 * settings. It derives from PromiseResource, so each call returns an IPromise instead of taking
 * callbacks.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Festival;
using BattleMechs.Client.Message.Gacha;
using RestClient;
using RSG;
using RSG.Promises;

namespace BattleMechs.Client
{
	public class GachaResource : PromiseResource, IGachaResource
	{
		/// <summary>
		/// The base name is empty, so every path below is written out in full, starting with
		/// "gacha/" or "happening/".
		/// </summary>
		public GachaResource() : base(String.Empty)
		{
		}

		public IPromise<GachaClientSettings> GetGachas(string happeningId)
		{
			// The happening id is formatted straight into the path segment, giving
			// "gacha/container/list/" followed by the id.
			var uri = string.Format("gacha/container/list/{0}", happeningId);
			return DoGet<GachaClientSettings>(uri);
		}

		public IPromise<PlayerRewardMessage> OpenGachaContainer(GachaOpenMessage requestData)
		{
			// This changes the caller's message in place and raises Count to at least 1: for
			// example, 0 or -3 becomes 1, while 5 stays 5.
			requestData.Count = Math.Max(1, requestData.Count);
			return DoPost<PlayerRewardMessage>("gacha/container/open", requestData);
		}

		public IPromise<PlayerRewardMessage> ResetGachaContainer(string presetType, string containerId)
		{
			var message = new GachaResetMessage
			{
				PresetType = presetType,
				ContainerId = containerId
			};
			return DoPost<PlayerRewardMessage>("gacha/container/reset", message);
		}

		public IPromise<AllRareDropMessage> GetGachaWinnersLog()
		{
			return DoGet<AllRareDropMessage>("gacha/raredrop/list");
		}

		public IPromise<AllRewardMessage> GetRewardHistory()
		{
			return DoGet<AllRewardMessage>("gacha/history/list");
		}

		public IPromise<AllRewardMessage> GetRewardHistoryById(string id)
		{
			var uri = string.Format("gacha/history/{0}", id);
			return DoGet<AllRewardMessage>(uri);
		}

		/// <summary>
		/// This and GetFestivalInfoMessage read happening data rather than gacha data, and the
		/// festival call returns a plain List instead of a wrapper message.
		/// </summary>
		public IPromise<GarageBadgesSettings> GetHappeningSettings()
		{
			return DoGet<GarageBadgesSettings>("happening/list1");
		}

		public IPromise<List<FestivalInfoMessage>> GetFestivalInfoMessage()
		{
			return DoGet<List<FestivalInfoMessage>>("happening/festivals-info");
		}
	}
}
