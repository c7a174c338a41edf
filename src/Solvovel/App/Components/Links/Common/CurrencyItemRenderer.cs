/*
 * Renders a currency amount: it swaps the icon to match the currency type and writes the formatted
 * count into the value text.
 */
using UnityEngine.UI;

namespace Solvovel.App.Components.Links.Common
{
	public class CurrencyItemRenderer : WidgetLinks, IItemRenderer<CurrencyCount>
	{
		public void SetData(CurrencyCount data)
		{
			// Two ids are passed: first the icon id from UIUtils, then the enum name of the
			// currency type.
			ChangeIconById.Change(Icon.gameObject, new string[2]
			{
				UIUtils.GetCurrencyIconId(data.CurrencyType),
				data.CurrencyType.ToString()
			});
			string formattedStringForMoney = UIUtils.GetFormattedStringForMoney(data.Count);
			Value.TrySetText(formattedStringForMoney);
		}
	}
}
