/*
 * Forwards string callbacks: a dismissed or failed push registration goes to the push service's
 * OnRegisterFailed, and a watch-state change shows the no-connection popup with Player.Reload as
 * its action.
 */
using UnityEngine;
using GameUI;

public class APNSServiceCallbacks : MonoBehaviour
{
	void OnPushRegisterDismissed(string command)
	{
		Game.Core.MenuContext.PushService.OnRegisterFailed(command);
	}
	
	void OnPushRegisterFailed(string command)
	{
		Game.Core.MenuContext.PushService.OnRegisterFailed(command);
	}

	private void WatchStateChanged(string command)
	{
		ErrorPopup.CreateNoConnection(Player.Reload);
	}
}
