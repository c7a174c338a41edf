/*
 * Cached operation fetching festival info, with a configurable cache expiration.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Festival;
using Game.Cache;
using Game.Core;

namespace Game.Clan
{
	public class ClanExpansionProgress : CachedOperation<FestivalInfo>
	{
		public ClanExpansionProgress(TimeSpan cacheExpiration) : base(cacheExpiration)
		{
		}

		protected override Holder PerformRequestAsync(Action<FestivalInfo> onSuccess, ErrorCallback onError)
		{
			// The clan resource call passes an empty string as its first argument.
			return RestApiClient.ClanResource.GetFestivalInfo(string.Empty, onSuccess, onError);
		}
	}
}
