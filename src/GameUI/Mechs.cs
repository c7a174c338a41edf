/*
 * Runs mech purchase, mech equipping, garage slot purchase and mech refresh from the UI, showing a
 * loading splash while the async server calls run. Buying is a chain: the wallet charges the
 * price, the garage adds the mech to the active preset's slot, equipment reloads, and only then
 * are onMechBought and onMechSwitched raised. Equipping skips payment and raises only
 * onMechSwitched. Failures hide the splash and then show an error popup, reload light player info,
 * or call the caller's fail callback.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Scripts.Utils;

namespace GameUI
{
	public class Mechs : Service
	{
		public Action<MechFullInfo> onMechSwitched;
		public Action<MechFullInfo> onMechBought;

		public override void Begin()
		{
		}

		public override void End()
		{
		}

		public bool BuyMech(MechFullInfo newMechInfo, int slotIdx, string source, Action onFailCallback, Action onSuccessCallback = null)
		{
			// Only mechs with IsNew set can be bought, and EquipMech rejects those same mechs, so
			// a null or wrong-state mech returns false before any request is made.
			if (newMechInfo == null || !newMechInfo.IsNew)
				return false;

			var moneyConsumeReason = "buy/mech/" + newMechInfo.TypeId;
			// Read before any request so analytics records the mech being replaced, not the new
			// one.
			MechFullInfo oldMechInSlot = MenuContext.GaragePresetsService.GetPresetMechInfoBySlot(slotIdx);

			// Shared by the garage add and the equipment reload, so either failure calls the
			// caller's fail callback, hides the splash and shows the error; closing the popup
			// reloads light info.
			Action<PlayerRequestFailInfo> onAddFailAction = (fr) =>
			{
				onFailCallback();
				MenuContext.CoreGameUI.HideLoadingSplash();
				ErrorPopup.Create(string.Format(Game.Localization.Localization.GetText("error/equip_change"), fr), () =>
				{
					Player.LoadLightInfo(null, null);
				});
			};

			// Captured now, so the mech goes into the preset that was active when buying started,
			// even if the preset changes while payment is pending.
			var presetIndex = MenuContext.GaragePresetsService.ActivePreset;

			// Called by the wallet only after TryBuy succeeds, so the splash appears only once
			// payment has gone through.
			Action OnBuy = () =>
			{
				MenuContext.CoreGameUI.ShowLoadingSplash(true);

				Player.garage.Add(presetIndex, slotIdx, newMechInfo.TypeId, source,
					(mm) =>
					{
						newMechInfo.SetServerData(mm);

						AnalyticsUtils.TrackMoneyConsumeEvent(moneyConsumeReason, (int)newMechInfo.Cost.Get(Price.CurrencyType.SOFT), (int)newMechInfo.Cost.Get(Price.CurrencyType.HARD));
						AnalyticsUtils.TrackMechSwitch(oldMechInSlot);

						Player.LoadLightInfo(null, null);
						onSuccessCallback.SafeInvoke();

						Action onCompleted = () =>
						{
                            MenuContext.CoreGameUI.HideLoadingSplash();

                            if (onMechBought != null)
                                onMechBought(newMechInfo);

							if (onMechSwitched != null)
							{
								onMechSwitched(newMechInfo);
							}
							if(UISoundsController.instance != null)
							{
								UISoundsController.instance.PlaySound(UISounds.Equip);	
							}
						};
						// Subscribers and the equip sound wait until the equipment has reloaded.
						Player.equipment.LoadEquipment(onCompleted, onAddFailAction);
					}, onAddFailAction);
			};

			MenuContext.Wallet.TryBuy(newMechInfo.Cost, moneyConsumeReason, string.Empty, OnBuy, fr =>
			{
				onFailCallback();
			}, onFailCallback);

			// True only means the purchase was started; the real outcome arrives later through the
			// callbacks.
			return true;
		}

		public bool EquipMech(MechFullInfo newMechInfo, int slotIdx)
		{
			if (newMechInfo == null || newMechInfo.IsNew)
				return false;

			MechFullInfo oldMechInSlot = MenuContext.GaragePresetsService.GetPresetMechInfoBySlot(slotIdx);

			MenuContext.CoreGameUI.ShowLoadingSplash(true);
			Player.garage.InstallMechInSlot(MenuContext.GaragePresetsService.ActivePreset, slotIdx, newMechInfo.Id, () =>
			{
				AnalyticsUtils.TrackMechSwitch(oldMechInSlot);
				MenuContext.CoreGameUI.HideLoadingSplash();

				if (onMechSwitched != null)
				{
					onMechSwitched(newMechInfo);
				}

				if(UISoundsController.instance != null)
				{
					UISoundsController.instance.PlaySound(UISounds.Equip);
				}
			}, delegate(int code, ResponseError error, ErrorMessage message)
            {
				MenuContext.CoreGameUI.HideLoadingSplash();
				// A missing mech gets its own message; any other error gets the generic
				// equip-change text.
				ErrorPopup.Create((error == ResponseError.NO_SUCH_MECH) ? Game.Localization.Localization.GetText("hangar/sell/no_such_mech") : Game.Localization.Localization.GetText("error/equip_change"));
			});

			return true;
		}

		public void BuyGarageSlot()
		{
			Price nextGarageCost = Player.nextGarageSlotPrice;
			string currencyReason = "buyhangarslot";
			MenuContext.Wallet.TryBuy(nextGarageCost, currencyReason, string.Empty, delegate
			{
				MenuContext.CoreGameUI.ShowLoadingSplash(true);
				Player.garage.AddGarageSlot(delegate()
				{
					// Slots are bought with hard currency only, so zero is reported as the soft
					// amount.
					AnalyticsUtils.TrackMoneyConsumeEvent("garage/slot_unlock", 0, (int)nextGarageCost.Get(Price.CurrencyType.HARD));
					MenuContext.CoreGameUI.HideLoadingSplash();
				}, delegate(PlayerRequestFailInfo failedReason)
				{
					MenuContext.CoreGameUI.HideLoadingSplash();
					Player.LoadLightInfo(null, null);
				});
			}, null, null);
		}

		public void UpdateMech(string mechId, Action<MechFullInfo> onMechUpdated)
		{
			MenuContext.CoreGameUI.ShowLoadingSplash(true);

			// The splash stays up until the refresh succeeds or fails, and both paths hide it.
			Player.garage.UpdateMechInfo(mechId, nmi =>
			{
				Player.LoadLightInfo(null, null);
				MenuContext.CoreGameUI.HideLoadingSplash();

				if (onMechUpdated != null)
					onMechUpdated(nmi);
			}, (status, code, message) =>
			{
				MenuContext.CoreGameUI.HideLoadingSplash();
				ErrorPopup.Create(string.Format(Game.Localization.Localization.GetText("error/hangar_loading"), message));
			});
		}
	}
}
