// Stand-in for Unity UI Extensions (namespace UnityEngine.UI.Extensions): FlowLayoutGroup, a layout
// group that wraps its children into rows, and UILineRendererExt, a graphic drawing a line through
// points. As the engine stand-in's layout groups and graphics do, they hold their settings and
// neither arrange children nor draw.
namespace UnityEngine.UI.Extensions
{
	public class FlowLayoutGroup : LayoutGroup
	{
		public float Spacing = 0f;

		public float VerticalSpacing = 0f;

		public override void CalculateLayoutInputVertical()
		{
		}

		public override void SetLayoutHorizontal()
		{
		}

		public override void SetLayoutVertical()
		{
		}
	}

	public class UILineRendererExt : MaskableGraphic
	{
	}
}
