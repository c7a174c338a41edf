/*
 * Renders a list of LapProgressData through LapProgressItem renderers, and can itself take the
 * whole list as one item renderer.
 */
using System.Collections.Generic;
using Solvovel.App.Components.Links.DataGroup;

namespace MVCS.View.Gacha.Lottery.Widgets.LapProgress
{
	public class LapProgressDataGroup : ConstDataGroup<LapProgressData, LapProgressItem>, Solvovel.App.Components.IItemRenderer<IList<LapProgressData>>
	{}
}
