/*
 * Text links plus an IconMap taken from the '#icon' child.
 */
using MVCS.View.Gacha.Lottery.Widgets;

namespace Solvovel.App.Components.Links.Common
{
	public class AbilityViewLinks : TextLinks
	{
		public virtual IconMap Icon => GetComponent<IconMap>("#icon");
	}
}
