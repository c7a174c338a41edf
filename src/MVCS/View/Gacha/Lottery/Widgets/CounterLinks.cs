/*
 * Adds one lookup to the inherited text links: the Text child keyed "#total".
 */
using Solvovel.App.Components.Links.Common;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Gacha.Lottery.Widgets
{
	public class CounterLinks : TextLinks
	{
		public Text Total
		{
			get
			{
				return GetComponent<Text>("#total");
			}
		}
	}
}
