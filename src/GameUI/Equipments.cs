/*
 * UI-side service that wraps purchase, equip and unequip of items in mech slots. Each operation
 * shows the loading splash and calls Player.equipment. On completion it hides the splash, plays
 * the equip sound and raises onSlotItemChanged (and onItemAdded for purchases) so views can
 * refresh. Failures show an error popup instead.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Equipments;
using Game.Core;
using Game.Localization;
using Scripts.Utils;

namespace GameUI
{
  public class Equipments : Service
  {
    public Action<string /*mechId*/, int /*slotIdx*/, EquipmentFullInfo> onSlotItemChanged;
    public Action<EquipmentFullInfo> onItemAdded;

    public Equipments()
    {
    }

    public override void Begin()
    {
    }

    public override void End()
    {
    }

    /// <summary>
    /// Only items marked IsNew go ahead: Wallet.TryBuy charges the cost and then runs buyCallback,
    /// which adds the item. For any other item nothing happens and neither callback runs. The
    /// reason string "buy/equipment/" plus TypeId is passed to both the wallet and analytics.
    /// </summary>
    public void BuyItem(string mechId, int slotIdx, EquipmentFullInfo selectedItem, string source, Action onFailCallback, Action onSuccessCallback = null)
    {
      var moneyConsumeReason = "buy/equipment/" + selectedItem.TypeId;

      Action buyCallback = () =>
      {
        MenuContext.CoreGameUI.ShowLoadingSplash(true);
        Player.equipment.AddNewItem(mechId, selectedItem.TypeId, slotIdx, source,
        newItem =>
        {
          MenuContext.CoreGameUI.HideLoadingSplash();
          // Analytics records the soft and hard parts of the cost, each cast to int.
          AnalyticsUtils.TrackMoneyConsumeEvent(moneyConsumeReason, (int) selectedItem.Cost.Get(Price.CurrencyType.SOFT),
              (int) selectedItem.Cost.Get(Price.CurrencyType.HARD));
          // Light player info is reloaded on both success and failure, so balances shown stay in
          // step with the server.
          Player.LoadLightInfo(null, null);
          UISoundsController.instance.PlaySound(UISounds.Equip);
          onSuccessCallback.SafeInvoke();
          if (onItemAdded != null)
          {
            onItemAdded(newItem);
          }

          if (onSlotItemChanged != null)
          {
            onSlotItemChanged(mechId, slotIdx, newItem);
          }
        },
        (PlayerRequestFailInfo failReason) =>
        {
          onFailCallback();
          MenuContext.CoreGameUI.HideLoadingSplash();
          ErrorPopup.Create(Localization.GetText("error/equip_change", false),null, "");
          Player.LoadLightInfo(null, null);
        });
      };

      if (selectedItem.IsNew)
      {
        MenuContext.Wallet.TryBuy(selectedItem.Cost, moneyConsumeReason, "", 
          buyCallback, 
          fr => onFailCallback(),
          onFailCallback
        );
      }
    }

    /// <summary>
    /// A null item, or an item already equipped, unequips the slot; anything else is equipped into
    /// it.
    /// </summary>
    public void ToggleItemInSlot(string mechId, int slotIdx, EquipmentFullInfo item)
    {
      if (item == null)
      {
        UnEquipItemFromSlot(mechId, slotIdx);
      }
      else
      {
        if (item.IsEquipped)
        {
          UnEquipItemFromSlot(mechId, slotIdx);
        }
        else
        {
          EquipItemInSlot(mechId, slotIdx, item);
        }
      }
    }

    public void EquipItemInSlot(string mechId, int slotIdx, EquipmentFullInfo item)
    {
      Action equipCallback = () =>
      {
        MenuContext.CoreGameUI.HideLoadingSplash();
        UISoundsController.instance.PlaySound(UISounds.Equip);
        if (onSlotItemChanged != null)
        {
          onSlotItemChanged(mechId, slotIdx, item);
        }
      };
      ErrorCallback onFail =
        (errCode, rerr, emsg) =>
        {
          MenuContext.CoreGameUI.HideLoadingSplash();
          // ItemAlreadyEquipped and OperationAlreadyInProgress show the no_sell_equipment text;
          // every other error shows the generic equip-change text.
          ErrorPopup.Create(
            (rerr == BattleMechs.Client.Message.ResponseError.ItemAlreadyEquipped
            || rerr == BattleMechs.Client.Message.ResponseError.OperationAlreadyInProgress)
              ? Localization.GetText("hangar/sell/no_sell_equipment", false)
                : Localization.GetText("error/equip_change", false)
            , null, "");
        };

      // A null item sends no request and shows no splash.
      if (item != null)
      {
        MenuContext.CoreGameUI.ShowLoadingSplash(true);
        Player.equipment.EquipItem(mechId, item, slotIdx, equipCallback, onFail);
      }
    }

    public void UnEquipItemFromSlot(string mechId, int slotIdx)
    {
      Action equitCallback = () =>
      {
        MenuContext.CoreGameUI.HideLoadingSplash();
        UISoundsController.instance.PlaySound(UISounds.Equip);
        if (onSlotItemChanged != null)
        {
          onSlotItemChanged(mechId, slotIdx, null);
        }
      };

      Action<PlayerRequestFailInfo> onFail =
      (PlayerRequestFailInfo fr) =>
      {
        MenuContext.CoreGameUI.HideLoadingSplash();
        ErrorPopup.Create(Localization.GetText("error/equip_change", false) + "\n[" + fr + "]", null, "");
      };

      MenuContext.CoreGameUI.ShowLoadingSplash(true);
      Player.equipment.UnequipItem(mechId, slotIdx, equitCallback, onFail);
    }
  }
}
