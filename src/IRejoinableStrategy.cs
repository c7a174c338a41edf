/*
 * Rejoining after a disconnect: confirmation texts, a block flag, a time difference, rejoin or
 * cancel, and clearing saved data.
 */
using System;

public interface IRejoinableStrategy
{
	string ReconnectConfirmation { get; }
	
	string ReconnectConfirmationButton { get; }
	
	bool ReconnectForbidden { get; }

	long GetTimeDiff { get; }

	/// <summary>
	/// Returns a Holder and reports the outcome as a RejoinResult.
	/// </summary>
	Game.Core.Holder Rejoin (Action<RejoinResult> onFinish);

	void RejoinCancel(Action<RejoinResult> onFinish);

	void DeleteSavedData();
}
