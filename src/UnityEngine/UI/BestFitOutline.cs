/*
 * Outline effect whose thickness follows best-fit text sizing. The mesh gets four shadow passes at
 * the four diagonal offsets, each scaled by fontSizeUsedForBestFit / (resizeTextMaxSize - 1). For
 * example, size 20 with a maximum of 41 halves an effect distance of (2, 2) to (1, 1).
 */
namespace UnityEngine.UI
{
	[AddComponentMenu("uGUI/Effects/BestFit Outline", 15)]
	public class BestFitOutline : Shadow
	{
		protected BestFitOutline()
		{ }

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			var text = GetComponent<Text>();

			float bestScale = 1.0f;

			if (text && text.resizeTextForBestFit)
			{
				bestScale = (float) text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);
			}

			int start = 0;
			int end = vh.currentVertCount;

			var verts = new System.Collections.Generic.List<UIVertex>();

			vh.GetUIVertexStream(verts);
			end = verts.Count;

			ApplyShadow(verts, effectColor, start,  verts.Count, effectDistance.x * bestScale, effectDistance.y * bestScale);
			// Each pass covers the vertices from start to the list's current end. Start then moves
			// to the count the list had before the pass just applied.
			start    = end;
			end      = verts.Count;

			ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x * bestScale, -effectDistance.y * bestScale);
			start	 = end;
			end		 = verts.Count;

			ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x * bestScale, effectDistance.y * bestScale);
			start	 = end;
			end		 = verts.Count;

			ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x * bestScale, -effectDistance.y * bestScale);
			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
