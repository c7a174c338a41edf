// Stand-in for the Unity engine (UnityEngine.UI): BaseMeshEffect, Shadow and Outline, which add
// offset copies of a graphic's vertices. They hold their settings; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[ExecuteInEditMode]
	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		[System.NonSerialized] private Graphic m_Graphic;

		protected Graphic graphic
		{
			get
			{
				if (m_Graphic == null)
					m_Graphic = GetComponent<Graphic>();
				return m_Graphic;
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (graphic != null)
				graphic.SetVerticesDirty();
		}

		protected override void OnDisable()
		{
			if (graphic != null)
				graphic.SetVerticesDirty();
			base.OnDisable();
		}

		public abstract void ModifyMesh(VertexHelper vh);
	}

	public class Shadow : BaseMeshEffect
	{
		private const float kMaxEffectDistance = 600f;

		[SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
		[SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
		/// <summary>
		/// Unity also exposes this through a public useGraphicAlpha property; here only the
		/// serialized value sets it, so the shadow's alpha is scaled by the graphic's unless saved
		/// data says otherwise.
		/// </summary>
		[SerializeField] private bool m_UseGraphicAlpha = true;

		protected Shadow()
		{ }

		public Color effectColor
		{
			get { return m_EffectColor; }
			set
			{
				m_EffectColor = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		public Vector2 effectDistance
		{
			get { return m_EffectDistance; }
			set
			{
				if (value.x > kMaxEffectDistance) value.x = kMaxEffectDistance;
				if (value.x < -kMaxEffectDistance) value.x = -kMaxEffectDistance;
				if (value.y > kMaxEffectDistance) value.y = kMaxEffectDistance;
				if (value.y < -kMaxEffectDistance) value.y = -kMaxEffectDistance;
				if (m_EffectDistance == value)
					return;
				m_EffectDistance = value;
				if (graphic != null)
					graphic.SetVerticesDirty();
			}
		}

		/// <summary>
		/// Turns verts[start..end) into the shadow (moved by (x, y), in the given colour) and
		/// appends unchanged copies of them, so the originals come after, over their shadow.
		/// </summary>
		protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			int neededCapacity = verts.Count + end - start;
			if (verts.Capacity < neededCapacity)
				verts.Capacity = neededCapacity;

			for (int i = start; i < end; ++i)
			{
				UIVertex vt = verts[i];
				verts.Add(vt);

				Vector3 v = vt.position;
				v.x += x;
				v.y += y;
				vt.position = v;
				var newColor = color;
				if (m_UseGraphicAlpha)
					newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
				vt.color = newColor;
				verts[i] = vt;
			}
		}

		protected void ApplyShadow(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
		{
			ApplyShadowZeroAlloc(verts, color, start, end, x, y);
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			var output = new List<UIVertex>();
			vh.GetUIVertexStream(output);
			ApplyShadow(output, effectColor, 0, output.Count, effectDistance.x, effectDistance.y);
			vh.Clear();
			vh.AddUIVertexTriangleStream(output);
		}
	}

	public class Outline : Shadow
	{
		protected Outline()
		{ }

		/// <summary>
		/// Four shadow copies, one toward each diagonal.
		/// </summary>
		public override void ModifyMesh(VertexHelper vh)
		{
			if (!IsActive())
				return;

			var verts = new List<UIVertex>();
			vh.GetUIVertexStream(verts);

			int start = 0;
			int end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, effectDistance.y);
			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, effectDistance.x, -effectDistance.y);
			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, effectDistance.y);
			start = end;
			end = verts.Count;
			ApplyShadowZeroAlloc(verts, effectColor, start, verts.Count, -effectDistance.x, -effectDistance.y);

			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
