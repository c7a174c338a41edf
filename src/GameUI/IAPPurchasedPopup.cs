/*
 * Creates a popup with no caption, the given main text and HideButton set, from the
 * IAPPurchasedPopup prefab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class IAPPurchasedPopup : UniversalPopup
	{
		public static UniversalPopup Create(string mainText)
		{
			var parameters = new UniversalPopupParameters
			{
				CaptionText = string.Empty,
				MainText = mainText,
				HideButton = true
			};
			return UniversalPopup.Create(parameters, "UI/Popups/IAPPurchasedPopup");
		}
	}
}
