/*
 * Loads the player's data when the garage starts, keeping a loading splash up until the player is
 * loaded and the server balance is current. A full load logs in with a timeout that shows a
 * no-connection popup, creates a player when the server reports none, then loads the player with
 * types; an already loaded player is reloaded without types. Failures hide the splash and pick a
 * popup by reason, most offering a retry of the full load. Balance-change mail is received while
 * loading, and TryHideLoading hides the splash after whichever of player load or balance update
 * finishes last.
 */
using System;
using System.Collections;
using Game.Core;
using Game.Core.Balance;
using Game.Mail;
using UnityEngine;

namespace GameUI
{
	public class GarageLoader : MonoBehaviour,
		IMailSubscriber<ServerBalanceChangedMail>
	{
		/// <summary>
		/// Seconds before login gives up, and the shorter wait after an unclassified failure before
		/// the retry popup.
		/// </summary>
		private const float TimeoutTime = 15f;
		private const float ShortenedTimeoutTime = 5f;

		/// <summary>
		/// Set by StartLoadingProcess and cleared on load success or failure; prevents a second
		/// splash and subscription and blocks TryHideLoading mid-load.
		/// </summary>
		private bool _playerLoadInProgress = false;
		/// <summary>
		/// Kept so StopCoroutines can cancel the pending timeout or maintenance countdown.
		/// </summary>
		private IEnumerator _timeoutCoroutine;
		private IEnumerator _maintenanceCoroutine;

		#region MonoBehaviour methods

		private void Awake()
		{
		}

		private IEnumerator Start()
		{
			// Waits one frame, then for any outstanding player request to finish.
			yield return null;

			if (Player.waitResponse)
			{
				yield return new WaitWhile(() => Player.waitResponse);
			}

			Load();
		}

		/// <summary>
		/// Unsubscribes in case the component is destroyed mid-load.
		/// </summary>
		private void OnDestroy()
		{
			MailMessenger.Unsubscribe<ServerBalanceChangedMail>(this);
		}
		
		#endregion
		
		#region Privates

		private void StopCoroutines()
		{
			if (_timeoutCoroutine != null)
			{
				StopCoroutine(_timeoutCoroutine);
				_timeoutCoroutine = null;
			}

			if (_maintenanceCoroutine != null)
			{
				StopCoroutine(_maintenanceCoroutine);
				_maintenanceCoroutine = null;
			}
		}

		private void Load()
		{
			if (Player.isLoaded)
			{
				// когда игрок сбрасывается (или выходит из клана), то грузим только игрока и алиансу
				LoadPlayer(false);
			}
			else
			{
				// когда перезапускается игра, то грузим игрока, алиансу и типики
				LoadFullPlayerInfo();
			}
		}

		private IEnumerator LoginTimeout(Single timeToWait)
		{
			yield return new WaitForSeconds(timeToWait);

			ShowGenericLoadingError();
		}

		private void LoadFullPlayerInfo()
		{
			StartLoadingProcess();

			if (_timeoutCoroutine != null)
			{
				StopCoroutine(_timeoutCoroutine);
				_timeoutCoroutine = null;
			}

			// If login answers neither way within 15 seconds, the no-connection popup offers a
			// retry.
			StartCoroutine(_timeoutCoroutine = LoginTimeout(TimeoutTime));

			Player.LoadIDAndLogin(
				() =>
				{
					StopCoroutines();
					LoadPlayer(true);
				},
				failedInfo =>
				{
					// Every login failure is tracked with reason and message before timers stop.
					var metricParameters = new System.Collections.Generic.Dictionary<string, object>
					{
						{"reason", failedInfo.reason},
						{"message", failedInfo.errorMessage}
					};
					Appmetr.Unity.AppMetr.TrackEvent("garage_loader/loading_fail", metricParameters);
					
					StopCoroutines();

					switch (failedInfo.reason)
					{
						case PlayerRequestFailReason.PlayerNotCreated:
						case PlayerRequestFailReason.RequestNotFound:
							// A missing player is created and the full load starts again.
							CreatePlayer();
							break;
						// EulaNotAccepted leaves the splash and loading flag as they are.
						case PlayerRequestFailReason.EulaNotAccepted:
							break;
						default:
							OnLoadingFail(failedInfo);
							break;
					}
				});
		}

		private void LoadPlayer(bool withTypes)
		{
			StartLoadingProcess();

			// Success only clears the flag; the splash stays until the balance is also actual.
			var successCallback = new Action(() =>
				{
					_playerLoadInProgress = false;
					TryHideLoading();
				});

			// The balance result arrives later as ServerBalanceChangedMail.
			ApplicationContext.ServerBalanceService.ScheduleGetActualBalance();

			if (withTypes)
			{
				Player.LoadWithTypes(successCallback, OnLoadingFail);
			}
			else
			{
				Player.Load(successCallback, OnLoadingFail);
			}
		}

		private void CreatePlayer()
		{
			// Uses the social user name when authenticated, otherwise a fixed default.
			var playerName = Social.localUser.authenticated
				? Social.localUser.userName
				: "Pilot";

			Player.CreateNew(playerName,
				LoadFullPlayerInfo,
				OnLoadingFail);
		}

		private void StartLoadingProcess()
		{
			if (_playerLoadInProgress)
				return;

			MenuContext.CoreGameUI.ShowLoadingSplash(true);
			_playerLoadInProgress = true;

			MailMessenger.Subscribe(this);
		}

		private void OnLoadingSuccess()
		{
			MenuContext.CoreGameUI.HideLoadingSplash();

			MailMessenger.Unsubscribe(this);
		}

		/// <summary>
		/// Clears loading state so a retry can show the splash and subscribe again.
		/// </summary>
		private void OnLoadingFail(PlayerRequestFailInfo failedInfo)
		{
			MenuContext.CoreGameUI.HideLoadingSplash();
			_playerLoadInProgress = false;

			MailMessenger.Unsubscribe(this);

			switch (failedInfo.reason)
			{
				case PlayerRequestFailReason.OldVersion:
					ShowForceUpdateError();
					break;
				case PlayerRequestFailReason.Maintenance:
					StartCoroutine(_maintenanceCoroutine = ShowMaintenanceError(failedInfo.errorMessage));
					break;
				case PlayerRequestFailReason.NotLoggedInSocialNetwork:
					ShowGCNotLoggedError();
					break;
				case PlayerRequestFailReason.AlreadyAttached:
					ShowGCAlreadyInUseError();
					break;
				case PlayerRequestFailReason.AccountSuspended:
					AccountSuspendedPopup.Create(failedInfo);
					break;
				case PlayerRequestFailReason.InvalidBuild:
					ShowInvalidBuildError();
					break;
				case PlayerRequestFailReason.OldOSVersion:
					ShowOldOSVersionError();
					break;
				default:
					// Other reasons wait the shortened 5 seconds, then show the no-connection
					// popup.
					StartCoroutine(_timeoutCoroutine = LoginTimeout(ShortenedTimeoutTime));
					break;
			}
		}

		#endregion

		#region Errors Handlers

		/// <summary>
		/// Used by popups that cannot be closed, so an outdated or invalid build can only go to the
		/// store.
		/// </summary>
		private static void OnStoreRedirect()
		{
			Application.OpenURL(BuildSettings.BuildInfo.CurrentConfig.ClientStoreUrl);
		}

		private static void ShowForceUpdateError()
		{
			ErrorPopup.CreateNoClose(
				Game.Localization.Localization.GetText("Force update"),
				OnStoreRedirect);
		}

		private static void ShowInvalidBuildError()
		{
			ErrorPopup.CreateNoClose(
				Game.Localization.Localization.GetText("error/invalid_version"),
				OnStoreRedirect);
		}

		private static void ShowOldOSVersionError()
		{
			ErrorPopup.Create(
				Game.Localization.Localization.GetText("hangar/os_popup/text2"),
				Player.Reload);
		}

		private IEnumerator ShowMaintenanceError(string durationString)
		{
			Single secondsToEnd;
			// An unparsable duration leaves 0, so the countdown is skipped and the retry follows
			// at once.
			Single.TryParse(durationString, out secondsToEnd);

			var popup = ErrorPopup.Create(
				Game.Localization.Localization.GetFormattedText("Server maintance during {0}",
					UIUtils.GetStringForSeconds(secondsToEnd)),
				() => LoadFullPlayerInfo());

			// Counts down once per second, refreshing the text while the popup exists.
			while (secondsToEnd > 0)
			{
				yield return new WaitForSeconds(1);

				--secondsToEnd;

				if (popup != null)
				{
					popup.InfoText = Game.Localization.Localization.GetFormattedText("Server maintance during {0}",
						UIUtils.GetStringForSeconds(secondsToEnd));
				}
			}

			if (popup != null)
			{
				popup.Close();

				LoadFullPlayerInfo();
			}
		}

		private void ShowGCNotLoggedError()
		{
			var popupText = Game.Localization.Localization.GetText("Please log in in GameCenter first");

			ErrorPopup.Create(popupText, () => LoadFullPlayerInfo());
		}

		private void ShowGCAlreadyInUseError()
		{
			var popupText = Game.Localization.Localization.GetText("GameCenter account already in use");

			ErrorPopup.Create(popupText, () => LoadFullPlayerInfo());
		}

		private void ShowGenericLoadingError()
		{
			Appmetr.Unity.AppMetr.TrackEvent("garage_loader/show_generic_loading_error");
			ErrorPopup.CreateNoConnection(LoadFullPlayerInfo);
		}

		private void ShowLoadBalanceError()
		{
			Appmetr.Unity.AppMetr.TrackEvent("garage_loader/show_load_balance_error");
			ErrorPopup.CreateNoConnection(LoadFullPlayerInfo);
		}

		#endregion

		#region Mediator callbacks

		/// <summary>
		/// Hides the splash only when the player is loaded, no load runs and the balance is actual.
		/// </summary>
		private void TryHideLoading()
		{
			if (!Player.isLoaded
				|| _playerLoadInProgress
				|| !ApplicationContext.ServerBalanceService.IsActual)
				return;

			OnLoadingSuccess();
		}

		public void MailReceived(ServerBalanceChangedMail message)
		{
			// A balance that is still not actual shows a retry popup instead of finishing the
			// load.
			if (!ApplicationContext.ServerBalanceService.IsActual)
			{
				ShowLoadBalanceError();
			}
			else
			{
				TryHideLoading();
			}
		}

		#endregion

		public static void Exit(int code)
		{
			Application.Quit();
		}
	}
}
