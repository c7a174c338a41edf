/*
 * Callback-style matchmaking: join and leave each return a Holder and report through an onSuccess
 * action or an ErrorCallback.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using Game.Core;

namespace BattleMechs.Client
{
	public interface IMatchmakingResource
	{
		/// <summary>
		/// gameType is nullable, so a join can be requested without one.
		/// </summary>
		Holder Join(System.Collections.Generic.List<GameMode> gameModes, System.Nullable<GameType> gameType, Action<JoinMatchmakingResponse> onSuccess, ErrorCallback onError);
		Holder Leave(Action onSuccess, ErrorCallback onError);
	}
}
