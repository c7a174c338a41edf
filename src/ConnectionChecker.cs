/*
 * Polls network reachability every two seconds while the service runs and posts a
 * NetworkReachabilityChanged mail whenever the result flips. While offline with a current screen
 * showing, it keeps one no-connection popup open, and closes it on any other poll. The popup's
 * reload action stops polling, closes the popup and reloads the player.
 */
using System.Collections;
using Game.Core;
using Game.Diagnostics;
using Game.Mail;
using GameUI;
using UnityEngine;

public class ConnectionChecker : Service
{
	private const int checkConnectionTimeout = 2;

	private Coroutine checkConnectionRoutine;

    private UniversalPopup connectionLostPopup;

	public override void Begin()
	{
		checkConnectionRoutine = ApplicationContext.CoroutineRunner.Start(CheckConnectionRoutine());
	}

	public override void End()
	{
		StopCheckConnection();
	}

	private IEnumerator CheckConnectionRoutine()
	{
		// The starting state is read before the first wait, so being offline at start posts no
		// mail; only later changes do.
		bool prevState = NativeUtils.IsNetworkReachable();
		while (true)
		{
			yield return new WaitForSeconds(checkConnectionTimeout);
			

			bool connected = NativeUtils.IsNetworkReachable();
			if (connected != prevState)
			{
				MailMessenger.AddMessageToInbox(new NetworkReachabilityChanged(connected));
				prevState = connected;
			}

			// Without core UI or a current screen, an offline poll falls through to ClosePopup,
			// which does nothing when no popup is open.
			if (connected == false && MenuContext.CoreGameUI.IsPresent && MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen != null)
			{
				ShowPopup();
				continue;
			}
			
			ClosePopup();
		}
	}

	private void ShowPopup()
	{
		// Repeated offline polls reuse the open popup instead of stacking new ones.
		if (connectionLostPopup != null)
			return;

		connectionLostPopup = ErrorPopup.CreateNoConnection(ReloadGame);
	}
	
	private void ClosePopup()
	{
		if (connectionLostPopup == null)
			return;

		connectionLostPopup.Close();
		connectionLostPopup = null;
	}

	private void ReloadGame()
	{
		// Polling stops first so a later poll cannot reopen the popup during the reload.
		StopCheckConnection();
		ClosePopup();
		Player.Reload();
	}

	private void StopCheckConnection()
	{
		if (checkConnectionRoutine != null)
		{
			ApplicationContext.CoroutineRunner.Stop(checkConnectionRoutine);
			checkConnectionRoutine = null;
		}
	}
}
