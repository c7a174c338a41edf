/*
 * A dialog that asks to confirm converting a soft-currency amount, with Cancel and Buy buttons.
 * After it is created, it asks the wallet for the conversion cost and shows that price on the Buy
 * button when the answer arrives. Hiding the popup releases any request still pending.
 */
using Game.Core;
using Game.Localization;

using UnityEngine;

namespace GameUI
{
	public class ConversionPopup : UniversalPopup
	{
		private Holder _holder;
		private const string _prefabPath = "UI/Popups/ConversionPopup";
		private const string _mainTextTag = "Convert N silver";
		private const string _cancelButtonTag = "Cancel";
		private const string _buyButtonTag = "Buy";
		public static ConversionPopup Create(long SCAmount, System.Action ok, System.Action nok, bool showButton = true)
		{
			var parameters = new UniversalPopupParameters
			{
				MainText = Localization.GetFormattedText(_mainTextTag, false, FontColor.GetActive(SCAmount.GetFormatedStringForBigValues())),
				HideButton = showButton,
				DialogType = UniversalPopupParameters.PopupType.Dialog,
				Buttons = new[]
				{
					new ButtonForPopupParameters
					{
						Decision = ButtonDecisionColor.Minor,
						Text = Localization.GetText(_cancelButtonTag),
						OnClick = nok,
						PropagateBehaviorOnHideClick = true,
						Sound = UISounds.Cancel
					},
					new ButtonForPopupParameters
					{
						Text = Localization.GetText(_buyButtonTag),
						Decision = ButtonDecisionColor.Good,
						OnClick = ok,
						Sound = UISounds.Click
					}
				}
			};

			// The prefab at _prefabPath must carry a ConversionPopup component; otherwise the cast
			// gives null and SetupPrice cannot run.
			var popup = UniversalPopup.Create(parameters, _prefabPath) as ConversionPopup;
			popup.SetupPrice(SCAmount);
			return popup;
		}

		private void SetupPrice(long SCAmount)
		{
			// Index 1 is the Buy button, the second entry in the Buttons array above. It shows a
			// loading state until the cost arrives.
			ButtonsContainer.ButtonList[1].ShowLoading();
			_holder = MenuContext.Wallet.GetSoftConversionCost(SCAmount, cost =>
			{
				ButtonsContainer.ButtonList[1].HideLoading();
				// The cost goes into the second Price slot, the one the clan prices fill from
				// their Hard value.
				ButtonsContainer.ButtonList[1].Set(new ButtonForPopupParameters
				{
					Text = Localization.GetText(_buyButtonTag),
					Price = new Price(0, cost, 0, 0)
				});
				// Clearing _holder on both success and failure means OnHide has nothing left to
				// release.
				_holder = null;
			}, failReason =>
			{
				_holder = null;
			});
		}

		public override void OnHide()
		{
			Holder.SafeRelease(ref _holder);
		}
	}
}
