using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Clans;
using Game.Core;

namespace MVCS.Services.Player
{
	/// <summary>
	/// The player's clan: membership, info and creation.
	/// </summary>
	public interface IClanService
	{
		bool IsClanMember { get; }

		MyClan GetClanInfo { get; }

		Holder CreateClan(CreateClanCommand createClanProperties, Action onSuccess, ErrorCallback onError);
	}
}
