/*
 * A UI Graphic that clears its mesh and so draws nothing.
 */
using UnityEngine.UI;

namespace Game.UI
{
	public class EmptyGraphic : Graphic
	{
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}
}
