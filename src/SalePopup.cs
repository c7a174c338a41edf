/*
 * Shows a sellable item's name, level, soft-currency sale price and image before selling. Create
 * looks up the item by type and id once. OnShow fills the fields for equipment or for a mech. For
 * a mech it also shows the equipment hint and, when the mech has more than one acquired skin, the
 * skin panel and warning. OnSellClick opens SaleConfirmationPopup only when the item can be sold,
 * and always closes this popup.
 */
using BattleMechs.Client.Message;
using GameUI;
using UnityEngine;
using UnityEngine.UI;
using UIWidgets;
using Game.Shards;

public class SalePopup : Window
{
  [SerializeField]
  private Text _name;

  [SerializeField]
  private Text _level;

  [SerializeField]
  private Text _price;

  [SerializeField]
  private Text _equipmentHint;

  [SerializeField]
  private EquipmentRenderer _itemImage;

  [SerializeField]
  private GameObject _skinPanel;

  [SerializeField]
  private Text _skinCount;

  [SerializeField]
  private Text _skinWarning;

  private ISellableItem _item;

  public static SalePopup Create(UpgradeType type, string itemId)
  {
    GameObject popup = UIUtils.InstantinateElement("UI/Popups/SalePopup");
    SalePopup salePopup = popup.GetComponent<SalePopup>();
    // The lookup happens once at creation; OnShow uses this cached item.
    salePopup._item = SaleController.FindSellable(type, itemId);

    return salePopup;
  }

  public override void OnShow()
  {
    base.OnShow();

    if (_item is EquipmentFullInfo)
    {
        var equipmentInfo = _item as EquipmentFullInfo;
        _name.text = equipmentInfo.Name;
        _level.text = equipmentInfo.DisplayLevel.ToString();
        // Only the SOFT part of the sale cost is shown.
        _price.text = equipmentInfo.GetSaleCost().Get(Price.CurrencyType.SOFT).ToString();
        _equipmentHint.gameObject.SetActive(false);
        _skinPanel.SetActive(false);
        _skinWarning.gameObject.SetActive(false);
        RenderEquipmentImage(equipmentInfo);
    }
    else if (_item is MechFullInfo)
    {
        var mechInfo = _item as MechFullInfo;
        _name.text = mechInfo.Name;
        _level.text = mechInfo.DisplayLevel.ToString();
        _price.text = mechInfo.GetSaleCost().Get(Price.CurrencyType.SOFT).ToString();
        // The equipment hint is shown for mechs and hidden for equipment.
        _equipmentHint.gameObject.SetActive(true);
        // The skin panel needs at least two skins; for example, 3 acquired skins show a count of
        // 2.
        if(mechInfo.AcquiredSkins != null && mechInfo.AcquiredSkins.Count > 1)
        {
            _skinPanel.SetActive(true);
            _skinCount.text = (mechInfo.AcquiredSkins.Count - 1).ToString();
            _skinWarning.gameObject.SetActive(true);
        }
        else
        {
            _skinPanel.SetActive(false);
            _skinWarning.gameObject.SetActive(false);
        }
            // The mech image is drawn whether or not the skin panel is shown.
            RenderMechImage(mechInfo);
    }
    else
    {
    }
  }

  public void OnSellClick()
  {
      if (_item.CanSell(true))
      {
          SaleConfirmationPopup.Create(_item.GetUpgradeType(), _item.Id);
      }
      // Closes in both cases; the confirmation popup's close button can open this popup again.
      Close();
  }

  private void RenderEquipmentImage(EquipmentFullInfo equipmentInfo)
  {
    if( _item != null)
    {
        // Equipment is drawn from its TypeId, while mechs pass the whole info object.
        _itemImage.RenderEquipment(equipmentInfo.TypeId);
    }
  }

  private void RenderMechImage(MechFullInfo mechInfo)
  {
      if (mechInfo != null)
      {
          _itemImage.RenderMech(mechInfo);
      }
  }
}
