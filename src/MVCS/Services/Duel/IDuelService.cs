using System;
using BattleMechs.Client;
using Game.Core;

namespace MVCS.Services.Duel
{
	/// <summary>
	/// The player's active duel: rejoin it.
	/// </summary>
	public interface IDuelService
	{
		bool HasActive { get; }

		Holder Rejoin(Action onRejoinSuccess, ErrorCallback onRejoinFailed);
	}
}
