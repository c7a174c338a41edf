/*
 * Sells a player's mech or equipment through the item's own Sell call, then refreshes local data
 * before reporting success. The item is first looked up by type and id, and a missing item fails
 * at once with no server call. After a sale the wallet takes the response, garage and equipment
 * (for a mech) or just equipment are reloaded, an ItemSoldMessage is posted, and only then
 * OnSuccess runs. ShowErrorPopup turns a sale error code into a localized popup.
 */
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Mail;
using System;
using System;

public class SaleController : Game.Core.Service
{
    public SaleController() { }

    public override void Begin() { }
    public override void End() { }

    /// <summary>
    /// Only EQUIPMENT and ROBOT are sellable; any other type yields null.
    /// </summary>
    public static ISellableItem FindSellable(UpgradeType type, string itemId)
    {
        if (type == UpgradeType.EQUIPMENT)
        {
            return Player.equipment.GetEquipmentById(itemId);
        }
        else if (type == UpgradeType.ROBOT)
        {
            return Player.garage.GetMechInfoById(itemId);
        }
        return null;
    }

    public void SellItem(UpgradeType type, string itemId, Action<SellResponse> OnSuccess, ErrorCallback OnFail)
    {
        var item = FindSellable(type, itemId);

        // Reported as status 0 with UNKNOWN and no message, the same status the reload failures
        // use.
        if (item == null)
        {
            if (OnFail != null)
            {
                OnFail(0, ResponseError.UNKNOWN, null);
            }
            return;
        }
        
        item.Sell(
            (response) =>
            {
                // Only the two types FindSellable accepts get this far, so every successful sale
                // reaches one of these handlers.
                if (type == UpgradeType.EQUIPMENT)
                {
                    OnSellEquipSuccess(response, OnSuccess, OnFail);
                }
                else if (type == UpgradeType.ROBOT)
                {
                    OnSellMechSuccess(response, OnSuccess, OnFail);
                }
            },
            (status, code, message) =>
            {
                if (OnFail != null)
                {
                    OnFail(status, code, message);
                }
            }
        );        
    }    

    private void OnSellMechSuccess(SellResponse response, Action<SellResponse> OnSuccess, ErrorCallback OnFail)
    {
        // The wallet is updated before the reloads, so the currency change stands even if a reload
        // then fails and OnFail runs.
        MenuContext.Wallet.Apply(response);

        // Garage reloads first, then equipment; the sold message and OnSuccess wait for both, and
        // either reload failure reports status 0 with the error taken from its info.
        Player.garage.Load(
            () =>
            {
                Player.equipment.LoadEquipment(
                    () =>
                    {
                        MailMessenger.AddMessageToInbox(new ItemSoldMessage(UpgradeType.ROBOT));

                        if (OnSuccess != null)
                        {
                            OnSuccess(response);
                        }
                    },
                    (info) =>
                    {
                        if (OnFail != null)
                        {
                            OnFail(0, RestClientUtils.GetResponseError(info), RestClientUtils.GetErrorMessage(info));
                        }
                    }
                );
            },
            (info) =>
            {
                if (OnFail != null)
                {
                    OnFail(0, RestClientUtils.GetResponseError(info), RestClientUtils.GetErrorMessage(info));
                }
            }
        );
    }

    private void OnSellEquipSuccess(SellResponse response, Action<SellResponse> OnSuccess, ErrorCallback OnFail)
    {
        MenuContext.Wallet.Apply(response);

        // OnSuccess runs only after equipment has reloaded, so callers see refreshed data.
        Player.equipment.LoadEquipment(
            () =>
            {
                MailMessenger.AddMessageToInbox(new ItemSoldMessage(UpgradeType.EQUIPMENT));

                if (OnSuccess != null)
                {
                    OnSuccess(response);
                }
            },
            (info) =>
            {
                if (OnFail != null)
                {
                    OnFail(0, RestClientUtils.GetResponseError(info), RestClientUtils.GetErrorMessage(info));
                }
            }
        );
    }    

    /// <summary>
    /// Maps known sale errors to localization keys; any other code, including UNKNOWN from a
    /// missing item, falls back to the server-connection message.
    /// </summary>
    public void ShowErrorPopup(ResponseError code)
    {
        string msg;

        switch (code)
        {
            case ResponseError.HANGAR_SELL_UNFINISHED_UPGRADE:
                msg = "hangar/sell/unfinished_upgrade";
                break;

            case ResponseError.HANGAR_SELL_EMPTY_WEAPON_SLOTS:
                msg = "hangar/sell/empty_weapon_slots";
                break;

            case ResponseError.HANGAR_SELL_EMPTY_ROBOT_SLOTS:
                msg = "hangar/sell/empty_robot_slots";
                break;

            case ResponseError.HANGAR_SELL_NO_SELL_PRICE:
                msg = "hangar/sell/no_sell_price";
                break;

            case ResponseError.HANGAR_SELL_NO_SELL_EQUIPMENT:
                msg = "hangar/sell/no_sell_equipment";
                break;
            case ResponseError.HANGAR_NO_SUCH_MECH:
                msg = "hangar/sell/no_such_mech";
                break;
            default:
                msg = "hangar/sell/no_profile_server_connection";
                break;
        }

        GameUI.ErrorPopup.Create(Game.Localization.Localization.GetText(msg));
    }
}
