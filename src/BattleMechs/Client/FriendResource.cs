/*
 * Looks up players for the friends view: Find posts a list of identities through the base helper,
 * and the two info calls go straight to the hangar client's player endpoints.
 */
namespace BattleMechs.Client
{
	using System;
	using System.Collections.Generic;
	using BattleMechs.Client.Api.V1.Clans;
	using BattleMechs.Client.Api.V1.Players;
	using BattleMechs.Client.Message;
	using global::Game.Core;
	using RestClient;
	using RSG;
	using RSG.Promises;

    public class FriendResource : AbstractResource
    {
        public FriendResource() 
			: base("friend")
		{
		}

		public Holder Find(List<Identity> identities, Action<Collection<Friend>> onOk, ErrorCallback onError)
		{
			// The list is copied to an array for the IdentityList, so identities must be non-null
			// or ToArray throws.
			var request = new IdentityList
			{
				identities = identities.ToArray()
			};

			// The FriendList reply is unwrapped, so onOk receives only its friends collection.
			return DoPost<FriendList>("find", request, bean => onOk(bean.friends), onError);
		}

		public Holder GetFriendsInfo(List<string> playerIds, Action<GetPlayersResponse> onSuccess, ErrorCallback onError)
		{
			var request = new GetPlayerInfoRequest()
			{
				Ids = playerIds
			};

			// An extra false flag goes to HangarClient.Request here and in the multi-store call,
			// unlike the duel calls, which omit it.
			return ApplicationContext.HangarClient.Request($"v1/player/get-player-info", request, onSuccess, onError, false);
		}

		/// <summary>
		/// Same as GetFriendsInfo, but each entry is a GetPlayerInfoMultiStoreRequest.Player
		/// instead of a bare id string.
		/// </summary>
		public Holder GetFriendsInfoMultiStore(List<GetPlayerInfoMultiStoreRequest.Player> players, Action<GetPlayersResponse> onSuccess, ErrorCallback onError)
		{
			var request = new GetPlayerInfoMultiStoreRequest()
			{
				Players = players
			};

			return ApplicationContext.HangarClient.Request($"v1/player/get-player-info-multi-store", request, onSuccess, onError, false);
		}
	}
}
