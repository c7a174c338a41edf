using System;
using BattleMechs.Client;
using Game.Core;

namespace MVCS.Services.Player
{
	/// <summary>
	/// The player's active squad: rejoin and leave.
	/// </summary>
	public interface ISquadService
	{
		bool HasActive { get; }

		Holder Rejoin(Action onRejoinSuccess, ErrorCallback onRejoinFailed);

		void Leave();
	}
}
