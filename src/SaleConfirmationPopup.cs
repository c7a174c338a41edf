/*
 * Final confirmation before selling a piece of equipment or a mech. Start builds the description
 * from the item's name and display level. OnSellClick marks the popup as waiting, locks OK and
 * calls SellItem. On success or failure it stops waiting, hides the loading splash and closes; a
 * failure also shows the error popup. While waiting, Close only shows the loading splash. The
 * close button goes back to SalePopup unless a sale is pending.
 */
using BattleMechs.Client.Message;
using GameUI;
using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using UIWidgets;
using Localization = Game.Localization.Localization;

public class SaleConfirmationPopup : Window
{
	public Animator waitForserverResponseAnimation;
	public Button okButton;
	public Text okText;
	public Text descText;

	private UpgradeType _type;
	private string _itemId;
	/// <summary>
	/// True from the sell request until its response arrives; it blocks Close and the return to
	/// SalePopup.
	/// </summary>
	private bool _waitForServerResponse;

	private const string descTag = "hangar/sell/check";

	public static SaleConfirmationPopup Create(UpgradeType type, string itemId)
	{
		GameObject popup = UIUtils.InstantinateElement("UI/Popups/SaleConfirmationPopup");
		SaleConfirmationPopup saleConfirmationPopup = popup.GetComponent<SaleConfirmationPopup>();
		saleConfirmationPopup._type = type;
		saleConfirmationPopup._itemId = itemId;

		return saleConfirmationPopup;

	}

	public override void Close()
	{
		if (_waitForServerResponse)
		{
			// A close during a pending sale shows the loading splash instead of closing.
			MenuContext.CoreGameUI.ShowLoadingSplash(true);
			return;
		}
		base.Close();
	}

	public override void Start()
	{
		base.Start();
		
		string itemInfo = string.Empty;
		// Types other than equipment and mech, or items that are not found, leave the description
		// argument empty.
		if (_type == UpgradeType.EQUIPMENT)
		{
			EquipmentFullInfo equipmentInfo = SaleController.FindSellable(_type, _itemId) as EquipmentFullInfo;
			if (equipmentInfo != null)
			{
				 // For example, an item named Blade at display level 3 gives "Blade 3".
				 itemInfo = $"{equipmentInfo.Name} {equipmentInfo.DisplayLevel}";
			}
		}
		else if (_type == UpgradeType.MECH)
		{
			MechFullInfo mechInfo = SaleController.FindSellable(_type, _itemId) as MechFullInfo;
			if (mechInfo != null)
			{
				itemInfo = $"{mechInfo.Name} {mechInfo.DisplayLevel}";
			}
		}
		descText.text = Localization.GetFormattedText(descTag, false, itemInfo);
	}

	public void OnSellClick()
	{
		// The flag is set before the request, so a close attempt while the request is pending is
		// blocked.
		WaitForServerResponse(true);
		BlockOkButton(true);

		MenuContext.SaleController.SellItem(_type, _itemId, delegate
		{
			// The flag is cleared before Close, so the window actually closes.
			WaitForServerResponse(false);
			MenuContext.CoreGameUI.HideLoadingSplash();
			Close();
		}, delegate(int status, ResponseError code, ErrorMessage message)
		{
			WaitForServerResponse(false);
			MenuContext.CoreGameUI.HideLoadingSplash();
			MenuContext.SaleController.ShowErrorPopup(code);
			Close();
		});
	}

	public void OnCloseClick()
	{
		Close();
		// Close runs first. If a sale is pending, Close showed the splash, and SalePopup is not
		// opened again.
		if (!_waitForServerResponse)
		{
			SalePopup.Create(_type, _itemId);
		}
	}

	private void WaitForServerResponse(bool isWait)
	{
		_waitForServerResponse = isWait;
		waitForserverResponseAnimation.gameObject.SetActive(isWait);
	}

	private void BlockOkButton(bool isBlocked)
	{
		okButton.interactable = !isBlocked;
		okText.gameObject.SetActive(!isBlocked);
	}
}
