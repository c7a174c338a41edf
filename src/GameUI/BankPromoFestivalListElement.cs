/*
 * Bank list entry for a promo mech or equipment item priced in hard currency. SetValues stores the
 * element info and fills the price, currency icon, localized title and rendered icon. The buy
 * button adds the item with the source "promo": mechs go to the active garage preset, equipment
 * goes to the inventory. A loading splash covers each request, and a money failure opens the
 * purchase flow for the configured currency.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using ZENRIVAN.NativeServices;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class BankPromoFestivalListElement : MonoBehaviour
	{
		[SerializeField]
		private EquipmentRenderer _icon;

		[SerializeField]
		private ChangeIconById _currencyIcon;

		[SerializeField]
		private Text _titleLabel;

		[SerializeField]
		private Text _priceLabel;

		[SerializeField]
		private string _currencyId;

		private bool _prohibitByServer;

		private BankPromoPart.PromoElementInfo _elementInfo;

		private MechFullInfo _mech;

		private EquipmentFullInfo _equipment;

		private const int _garageSlotId = -1;

		private const string _mechInInventoryKey = "starter_pack/popup_robot_inventory";

		public void SetValues(BankPromoPart.PromoElementInfo info)
		{
			_elementInfo = info;
			UpdateInfo();
		}

		private void UpdateInfo()
		{
			// The price comes from a fresh level-1 info for the type, and only the HARD part of
			// its Cost is shown, while the icon follows _currencyId.
			long hard = (long)0;
			if (_elementInfo.isEquip)
			{
				_equipment = new EquipmentFullInfo(_elementInfo.typeId, 1, 1);
				hard = _equipment.Cost.Get(Price.CurrencyType.HARD);
			}
			else
			{
				_mech = new MechFullInfo(_elementInfo.typeId, 1, 1, string.Empty);
				hard = _mech.Cost.Get(Price.CurrencyType.HARD);
			}
			_priceLabel.text = hard.ToString();
			ChangeIconById.Change(_currencyId, _currencyIcon.gameObject);
			_titleLabel.text = Localization.GetText(_elementInfo.name, true);
			UpdateIcon(_elementInfo.typeId);
		}

		public void OnBuyButtonClicked()
		{
			if (!_elementInfo.isEquip)
			{
				BuyMech();
			}
			else
			{
				BuyEquip();
			}
		}

		private void BuyMech()
		{
			MenuContext.CoreGameUI.ShowLoadingSplash(true);
			// The slot id is _garageSlotId (-1); "promo" tags the source of the add.
			Player.garage.Add(MenuContext.GaragePresetsService.ActivePreset, _garageSlotId, _elementInfo.typeId, "promo", (MechMessage message) => {
				// On success, light info is reloaded without callbacks, then equipment is
				// reloaded. The splash stays until that load ends, and the inventory popup appears
				// only if it succeeds.
				Player.LoadLightInfo(null, null);
				Player.equipment.LoadEquipment(() => {
					MenuContext.CoreGameUI.HideLoadingSplash();
					UniversalPopup.CreateSimple(Localization.GetText("starter_pack/popup_robot_inventory", false), null);
				}, (PlayerRequestFailInfo info) => {
					MenuContext.CoreGameUI.HideLoadingSplash();
					Debug.LogError("[PROMO] load equip failed");
				});
			}, (PlayerRequestFailInfo info) => HandleAddItemFail(info, "mech"));
		}

		private void BuyEquip()
		{
			MenuContext.CoreGameUI.ShowLoadingSplash(true);
			// Unlike the mech path, success here only hides the splash, with no reload and no
			// popup.
			Player.equipment.AddNewItem(null, _elementInfo.typeId, -1, "promo", (EquipmentFullInfo equip) => {
				MenuContext.CoreGameUI.HideLoadingSplash();
			}, (PlayerRequestFailInfo info) => HandleAddItemFail(info, "equip"));
		}

		/// <summary>
		/// Shared failure path: the splash is always hidden and the failure logged. Only the Money
		/// reason also dispatches BuyCurrencySignal, built from _currencyId.
		/// </summary>
		private void HandleAddItemFail(PlayerRequestFailInfo info, string source)
		{
			MenuContext.CoreGameUI.HideLoadingSplash();
			if (info.reason == PlayerRequestFailReason.Money)
			{
				Price.CurrencyType currencyType = Price.CurrencyType.Generic(_currencyId);
				MenuContext.BuyCurrencySignal.Dispatch(currencyType);
			}
			Debug.LogError(string.Format("[PROMO] add {0} failed", source));
		}

		public void OnInfoButtonClicked()
		{
			if (!_elementInfo.isEquip)
			{
				// A new level-1 info object is built just to read its Description.
				UniversalPopup.CreateSimple((new MechFullInfo(_elementInfo.typeId, 1, 1, string.Empty)).Description, null);
			}
			else
			{
				UniversalPopup.CreateSimple((new EquipmentFullInfo(_elementInfo.typeId, 1, 1)).Description, null);
			}
		}

		private void UpdateIcon(string typeId)
		{
			// A null or empty typeId leaves the icon as it was; mechs are rendered with the
			// element's equipmentIds.
			if (!string.IsNullOrEmpty(typeId))
			{
				if (_elementInfo.isEquip)
				{
					_icon.RenderEquipment(typeId);
				}
				else
				{
					_icon.RenderMech(typeId, null, _elementInfo.equipmentIds);
				}
			}
		}
	}
}
