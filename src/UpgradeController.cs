/*
 * Tracks the player's timed mech and equipment upgrades and runs their client-side flow: starting,
 * skipping, fast-finishing or speeding them up by video, and reacting when one completes.
 * CheckUpgrades takes the running upgrade with the least remaining time from the server list as
 * _current. It schedules one coroutine that refetches that item a few seconds after its timer
 * should end. The fetch refreshes the item, rechecks upgrades and opens a finished popup. Pausing
 * the app stops the coroutine and resuming reschedules it. Paid actions go through the wallet
 * first, then the matching REST call, and then update the local upgrade list.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;

using BattleMechs.Client;

using BattleMechs.Client.Message;

using Game.Core;
using MVCS.View.Upgrade;
using UnityEngine;

#endregion

public class UpgradeController : PausableController
{
	#region Types

	protected delegate Holder UpgradeByVideoDelegate              (string itemId, VideoAdInGame placement, Action<UpgradeResponse> action, ErrorCallback onError);
	protected delegate Holder UpgradeDelegate                     (string mechId, string typeId, int level, string sourceUI, Action<UpgradeResponse>    action, ErrorCallback onError);
	protected delegate Holder UpgradeEndDelegate                  (string mechId, string typeId, int level, string sourceUI, Action<UpgradeEndResponse> action, ErrorCallback onError);

	#endregion

	#region Fields

	/// <summary>
	/// The one pending delayed fetch. Every scheduling stops the previous one first, so at most one
	/// runs.
	/// </summary>
	private UnityEngine.Coroutine  _currentCoroutine;

	/// <summary>
	/// Seconds added to the server-reported remaining time before refetching, giving a margin past
	/// the computed end.
	/// </summary>
	private const    float         Delay    = 3f;
	/// <summary>
	/// Wallet conversion reason, filled with "mech" or "equipment" and the item's type id.
	/// </summary>
	private const    string        ReasonTag = "upgrade/{0}/{1}";

	/// <summary>
	/// The running upgrade nearest to completion, or null. Only CheckUpgrades and
	/// OnUpgradeStartSuccess change it.
	/// </summary>
	private          UpgradeResponse            _current;
	/// <summary>
	/// The upgrade popup this controller opened. It is cleared through the popup's Closed event, so
	/// a finish popup is opened only while none is tracked.
	/// </summary>
	private          IUpgradePopupDescriptor    _upgradePopup;

	#endregion

	#region Constructor

	public UpgradeController()
	{
	}

	#endregion

	#region Properties

	/// <summary>
	/// Resolved against the player's current data on each access, so it is null when nothing runs
	/// or the item cannot be found.
	/// </summary>
	public IUpgradableItem CurrentUpgrade
	{
		get { return ToUpgradable(_current); }
	}

	#endregion

	#region Public

	public override void End()
	{
		base.End();

		// Stops the pending fetch so that it cannot fire after the controller has ended.
		if (_currentCoroutine != null) { ApplicationContext.CoroutineRunner.Stop(_currentCoroutine); }
	}

	public override void MailReceived(AppPauseMessage message)
	{
		OnAppPause(message.Pause);
	}

	#endregion

	#region Private

	private void OnAppPause(bool pause)
	{
		if (pause)
		{
			// On resume, the delay is recomputed from the stored upgrade instead of continuing the
			// stopped wait.
			if (_currentCoroutine != null) 
			{ 
				ApplicationContext.CoroutineRunner.Stop(_currentCoroutine);
				_currentCoroutine = null;
			}
		}
		else if(_current != null)
		{
			ScheduleFetchFor(_current);
		}
	}

	protected void ScheduleFetchFor(UpgradeResponse upgrade)
	{
		// A null upgrade means nothing is running, so any pending fetch is stopped and nothing new
		// is scheduled.
		if (upgrade == null) 
		{
			if (_currentCoroutine != null) { ApplicationContext.CoroutineRunner.Stop(_currentCoroutine); }
			return;
		}

		// For example, 120 s of remaining time schedules the fetch after 123 s.
		ScheduleFetch(ServerTimeUtils.GetUpgradeRestTime(upgrade) + Delay, upgrade.type, upgrade.itemId);
	}

	protected void ScheduleFetch(float delay, UpgradeType type, string itemId)
	{
		if (_currentCoroutine != null) { ApplicationContext.CoroutineRunner.Stop(_currentCoroutine); }

		_currentCoroutine = ApplicationContext.CoroutineRunner.Start(FetchWithDelay(delay, type, itemId));
	}

	private IEnumerator FetchWithDelay(float delay, UpgradeType type, string id)
	{
		yield return new WaitForSeconds(delay);
		Fetch(type, id);
	}

	private void Fetch(UpgradeType type, string id)
	{
		// Only equipment and mech are handled; any other type ends the coroutine without a
		// request.
		switch (type)
		{
			case UpgradeType.equipment:
				Player.equipment.UpdateItemInfo(id, OnFetchEquipmentSuccess);
				break;
			case UpgradeType.mech:
				Player.garage.UpdateMechInfo(id, OnFetchMechSuccess, null);
				break;
		}
	}

	private void OnFetchEquipmentSuccess(EquipmentFullInfo equipment)
	{
		// CheckUpgrades runs first so the finished upgrade drops out of _current and the next one
		// gets scheduled. The popup then receives a copy of the item at its previous level and
		// starts with animation.
		CheckUpgrades();

		if (_upgradePopup == null)
		{
			CreateUpgradePopup(equipment.ClonePrevLevel(), "pop-up/upgrade_finished", true);
		}
	}

	private void OnFetchMechSuccess(MechFullInfo mech)
	{
		CheckUpgrades();

		if (_upgradePopup == null)
		{
			CreateUpgradePopup(mech.ClonePrevLevel(), "pop-up/upgrade_finished", true);
		}
	}

	/// <summary>
	/// True only when the item has the same id and the same level as the running upgrade, so an
	/// item counts as upgrading only while it is at the level being raised.
	/// </summary>
	public bool IsUpgrading(IUpgradableItem item)
	{
		IUpgradableItem current = CurrentUpgrade;
		if (current == null) { return false; }

		return current.Id.Equals(item.Id) && current.Level.Equals(item.Level);
	}

	/// <summary>
	/// Refreshes each item the server reports as done. Each refresh goes through the same success
	/// handlers as a timed fetch, so each can open a finish popup. Afterwards it recomputes the
	/// current upgrade.
	/// </summary>
	public void Apply(GarageMessage fullGarageInfo)
	{
		if (fullGarageInfo.fullPlayer.doneUpgrades != null)
		{
			foreach (DoneUpgrade doneUpgrade in fullGarageInfo.fullPlayer.doneUpgrades)
			{
				switch (doneUpgrade.type)
				{
					case UpgradeType.equipment:
						Player.equipment.UpdateItemInfo(doneUpgrade.itemId, OnFetchEquipmentSuccess);
						break;
					case UpgradeType.mech:
						Player.garage.UpdateMechInfo(doneUpgrade.itemId, OnFetchMechSuccess, null);
						break;
				}
			}
		}

		CheckUpgrades();
	}

	/// <summary>
	/// Picks the smallest positive remaining time. For remaining times 0, 300 and 90, the entry
	/// with 90 is chosen and the finished one is ignored. If all are finished, _current becomes
	/// null and the pending fetch is stopped.
	/// </summary>
	private void CheckUpgrades()
	{
		Collection<UpgradeResponse> upgrades = Player.serverPlayerData.upgrades;
		
		// A null list returns early and leaves _current and the scheduled fetch unchanged.
		if (upgrades == null) { return; }

		UpgradeResponse currentUpgrade = null;
		float nearestTime = float.MaxValue;

		foreach (UpgradeResponse response in upgrades)
		{
			float time = ServerTimeUtils.GetUpgradeRestTime(response);
			if (time > 0 && time < nearestTime)
			{
				currentUpgrade = response;
				nearestTime = time;
			}
		}

		_current = currentUpgrade;

		// The video ad state is updated with the chosen upgrade on every recheck, including when
		// it is null.
		MenuContext.VideoAdStateService.Apply(_current);

		ScheduleFetchFor(_current);
	}

	private void OnPopupClosed()
	{
		// Unsubscribing before dropping the reference keeps the controller from being held by a
		// closed popup.
		_upgradePopup.Closed -= OnPopupClosed;
		_upgradePopup = null;
	}

	/// <summary>
	/// Closes any tracked popup first. An item whose next upgrade is a rank gets a promotion popup
	/// instead, which is not tracked and does not hook the Closed event.
	/// </summary>
	private void CreateUpgradePopup(IUpgradableItem item, string source, bool startWithAnimation)
	{
		if (_upgradePopup != null)
		{
			_upgradePopup.Close();
		}

		if (item.NextUpgradeRank)
		{
			GameUI.PromotionPopup.CreatePromotionPopup(item, source);
			return;
		}

		_upgradePopup = UpgradePopup.Create(item, source, startWithAnimation);
		// The Closed handler is attached only when a popup was actually created.
		if(_upgradePopup != null)
			_upgradePopup.Closed += OnPopupClosed;
	}
	#endregion

	#region Upgrade

	public static IUpgradableItem ToUpgradable(UpgradeResponse upgrade)
	{
		return upgrade != null ? FindUpgradable(upgrade.type, upgrade.itemId) : null;
	}

	/// <summary>
	/// Any other upgrade type yields null.
	/// </summary>
	public static IUpgradableItem FindUpgradable(UpgradeType type, string itemId)
	{
		switch (type)
		{
			case UpgradeType.equipment:
				return Player.equipment.GetEquipmentById(itemId);
			case UpgradeType.mech:
				return Player.garage.GetMechInfoById(itemId);
			default:
				return null;
		}
	}

	/// <summary>
	/// Zero or negative remaining time counts as finished.
	/// </summary>
	public static bool IsFinished(IUpgradableItem item)
	{
		return (item.UpgradeRestTimeSec <= 0);
	}

	/// <summary>
	/// True only when a different item still has time left. The same item's own running upgrade
	/// does not count.
	/// </summary>
	public bool HasOtherUpgrade(IUpgradableItem item)
	{
		return (CurrentUpgrade != null && CurrentUpgrade.UpgradeRestTimeSec > 0 && CurrentUpgrade.Id != item.Id );
	}

	/// <summary>
	/// Opens the upgrade popup for the item; the upgrade itself starts later through StartUpgrade.
	/// </summary>
	public void Upgrade(UpgradeType type, string itemId, string source)
	{
		Upgrade(FindUpgradable(type, itemId), source);
	}

	public void Upgrade(IUpgradableItem candidate, string source, bool startWithAnimation = false)
	{
		CreateUpgradePopup(candidate, source, startWithAnimation);
	}

	public void UpgradeFast(IUpgradableItem candidate)
	{
		GameUI.FastSkipUpgradePopup.Create(candidate, CurrentUpgrade);
	}

	public void StartUpgrade(IUpgradableItem item, string source, Action<IUpgradableItem> onSuccess, ErrorCallback onError, Action onCancel)
	{
		// The REST endpoint is chosen by the item's runtime type, mech or equipment.
		UpgradeDelegate handler = null;
		if (item is MechFullInfo)
		{
			handler = RestApiClient.MechResource.Upgrade;

		}
		else if (item is EquipmentFullInfo)
		{
			handler = RestApiClient.EquipmentResource.Upgrade;
		}

		Price price = item.GetUpgradeCost();

		// The wallet charges the upgrade cost before the REST call. A successful response
		// registers the new upgrade and reloads light player info. Connection-type wallet failures
		// also show a no-connection popup that reloads the player. Every wallet failure reports
		// status -1 with client_exception, and a cancel goes to onCancel.
		MenuContext.Wallet.TryBuy(price,
			GetConversionReason(item),
			source,
			() =>
			{
				handler(item.Id, item.TypeId, item.Level, source,
					res =>
					{
						MenuContext.VideoAdStateService.Apply(res);
						OnUpgradeStartSuccess(res, onSuccess, onError);
						Player.LoadLightInfo();
					}, 
					(status, code, message) =>
					{
						if (onError != null)
						{
							onError(status, code, message);
						}
					});
			},
			info =>
			{
				if (info.reason == PlayerRequestFailReason.Revoked
				    || info.reason == PlayerRequestFailReason.NetworkError
				    || info.reason == PlayerRequestFailReason.SubmissionTimeExceeded
				    || info.reason == PlayerRequestFailReason.SocialNetProblem)
				{
					GameUI.ErrorPopup.CreateNoConnection(() => Player.Reload());
				}
				if (onError != null)
				{
					onError(-1, ResponseError.client_exception, new ErrorMessage());
				}
			},
			onCancel);
	}

	public void SkipUpgrade(IUpgradableItem item, string source, Action<IUpgradableItem> OnSuccess, ErrorCallback OnError)
	{
		// Same flow as StartUpgrade with the skip cost and endpoint. Success removes the item's
		// upgrade entry through OnUpgradeEndSuccess. Wallet failures only report client_exception,
		// without a connection popup, and no cancel callback is passed.
		UpgradeEndDelegate handler = null;
		if (item is MechFullInfo)
		{
			handler = RestApiClient.MechResource.SkipUpgrade;

		}
		else if (item is EquipmentFullInfo)
		{
			handler = RestApiClient.EquipmentResource.SkipUpgrade;
		}

		Price price = item.GetUpgradeSkipCost();

		MenuContext.Wallet.TryBuy(price,
			GetConversionReason(item),
			source,
			() =>
			{
				handler(item.Id, item.TypeId, item.Level, source,
					res =>
					{
						OnUpgradeEndSuccess(item, res.id, OnSuccess, OnError);
						Player.LoadLightInfo();
					}, 
					(status, code, message) =>
					{
						if (OnError != null)
						{
							OnError(status, code, message);
						}
					});
			},
			info =>
			{
				if (OnError != null)
				{
					OnError(-1, ResponseError.client_exception, new ErrorMessage());
				}
			});
	}

	public void FastUpgrade(IUpgradableItem item, string source, Action<IUpgradableItem> OnSuccess, ErrorCallback OnError)
	{
		// Identical to SkipUpgrade except for the fast cost and the FastUpgrade endpoint.
		UpgradeEndDelegate handler = null;
		if (item is MechFullInfo)
		{
			handler = RestApiClient.MechResource.FastUpgrade;

		}
		else if (item is EquipmentFullInfo)
		{
			handler = RestApiClient.EquipmentResource.FastUpgrade;
		}

		Price price = item.GetUpgradeFastCost();

		MenuContext.Wallet.TryBuy(price,
			GetConversionReason(item),
			source,
			() =>
			{
				handler(item.Id, item.TypeId, item.Level, source,
					res =>
					{
						OnUpgradeEndSuccess(item, res.id, OnSuccess, OnError);
						Player.LoadLightInfo();
					}, 
					(status, code, message) =>
					{
						if (OnError != null)
						{
							OnError(status, code, message);
						}
					});
			},
			info =>
			{
				if (OnError != null)
				{
					OnError(-1, ResponseError.client_exception, new ErrorMessage());
				}
			});
	}

	/// <summary>
	/// Speeds up the item's running upgrade for a watched video ad; the server's upgrade state is
	/// applied as for a start, without resetting the clock.
	/// </summary>
	public Holder UpgardeByVideo(IUpgradableItem item, VideoAdInGame placement, Action<IUpgradableItem> onSuccess, ErrorCallback onError)
	{
		UpgradeByVideoDelegate handler = null;
		if (item is MechFullInfo)
		{
			handler = RestApiClient.MechResource.UpgradeByVideo;
		}
		else if (item is EquipmentFullInfo)
		{
			handler = RestApiClient.EquipmentResource.UpgradeByVideo;
		}

		// There is no wallet step here. The Holder from the REST call is returned to the caller,
		// and REST errors go straight to onError.
		return handler(item.Id, placement,
			res =>
			{
				MenuContext.VideoAdStateService.Apply(res);
				OnUpgradeStartSuccess(res, onSuccess, onError, false);
			},
			onError);
	}

	/// <summary>
	/// Clears _current and stops the pending fetch. It replaces the item's entry in the upgrade
	/// list with the response, recomputes the current upgrade, then refreshes the item and passes
	/// it to onSuccess. The server clock is synced from startTime only when isStarted is true.
	/// </summary>
	protected void OnUpgradeStartSuccess(UpgradeResponse what, Action<IUpgradableItem> onSuccess, ErrorCallback onError, bool isStarted = true)
	{
		_current = null;

		if (isStarted)
		{
			ServerTimeUtils.SetServerTime(what.startTime);
		}

		if (_currentCoroutine != null)
		{
			ApplicationContext.CoroutineRunner.Stop(_currentCoroutine);
			_currentCoroutine = null;
		}

		if (Player.serverPlayerData.upgrades == null)
		{
			Player.serverPlayerData.upgrades = new Collection<UpgradeResponse>();
		}
		else
		{
			// Removing the item's old entries before adding keeps at most one entry per item. A
			// second start for item A replaces its entry rather than duplicating it.
			Player.serverPlayerData.upgrades.RemoveAll(ur => ur.itemId == what.itemId);
		}

		Player.serverPlayerData.upgrades.Add(what);

		CheckUpgrades();

		switch (what.type)
		{
			case UpgradeType.mech:
				Player.garage.UpdateMechInfo(what.itemId, (item) =>
				{
					onSuccess(item);
				}, onError);
				break;
			case UpgradeType.equipment:
				Player.equipment.UpdateItemInfo(what.itemId, (item) =>
				{
					onSuccess(item);
				}, onError);
				break;
		}
	}

	/// <summary>
	/// Removes the finished item's entries by the response id and recomputes, which may schedule
	/// the next running upgrade. It then refreshes the item, choosing the mech or equipment path
	/// from the original item's runtime type.
	/// </summary>
	protected void OnUpgradeEndSuccess(IUpgradableItem what, string responceId, Action<IUpgradableItem> OnSuccess, ErrorCallback OnError)
	{
		if (Player.serverPlayerData.upgrades != null)
		{
			Player.serverPlayerData.upgrades.RemoveAll(ur => ur.itemId == responceId);
		}

		CheckUpgrades();

		if (what is MechFullInfo)
		{
			Player.garage.UpdateMechInfo(responceId, item =>
			{
				OnSuccess(item);
			}, OnError);
		}
		else if (what is EquipmentFullInfo)
		{
			Player.equipment.UpdateItemInfo(responceId, item =>
			{
				OnSuccess(item);
			}, OnError);
		}
	}
	#endregion

	/// <summary>
	/// Anything that is not a mech is tagged as equipment.
	/// </summary>
	private static string GetConversionReason(IUpgradableItem item)
	{
		if (item is MechFullInfo)
		{
			return string.Format(ReasonTag, "mech", item.TypeId);
		}

		return string.Format(ReasonTag, "equipment", item.TypeId);
	}
}
