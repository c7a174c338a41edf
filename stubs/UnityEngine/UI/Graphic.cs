// Stand-in for the Unity engine (UnityEngine.UI): Graphic and MaskableGraphic, the base of every
// UI element that would be drawn. They hold their colour and material and report when they become
// dirty; nothing is drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		[NonSerialized] private RectTransform m_RectTransform;
		[NonSerialized] private Canvas m_Canvas;

		[NonSerialized] protected UnityAction m_OnDirtyLayoutCallback;

		protected Graphic()
		{ }

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value)
					return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get
			{
				if (m_RectTransform == null)
					m_RectTransform = GetComponent<RectTransform>();
				return m_RectTransform;
			}
		}

		public Canvas canvas
		{
			get
			{
				if (m_Canvas == null)
					m_Canvas = GetComponentInParent<Canvas>();
				return m_Canvas;
			}
		}

		public virtual Material material
		{
			get { return m_Material; }
			set
			{
				if (m_Material == value)
					return;
				m_Material = value;
				SetMaterialDirty();
			}
		}

		public virtual Material materialForRendering
		{
			get { return material; }
		}

		public virtual Texture mainTexture
		{
			get { return null; }
		}

		public virtual void SetAllDirty()
		{
			SetLayoutDirty();
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetLayoutDirty()
		{
			if (!IsActive())
				return;
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			if (m_OnDirtyLayoutCallback != null)
				m_OnDirtyLayoutCallback();
		}

		/// <summary>
		/// The vertices would be built again before drawing; nothing is drawn here.
		/// </summary>
		public virtual void SetVerticesDirty()
		{ }

		public virtual void SetMaterialDirty()
		{ }

		protected override void OnEnable()
		{
			base.OnEnable();
			m_Canvas = null;
			SetAllDirty();
		}

		protected override void OnDisable()
		{
			LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
			base.OnDisable();
		}

		protected override void OnRectTransformDimensionsChange()
		{
			if (gameObject.activeInHierarchy)
			{
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		protected override void OnTransformParentChanged()
		{
			base.OnTransformParentChanged();
			m_Canvas = null;
			SetAllDirty();
		}

		protected override void OnCanvasHierarchyChanged()
		{
			m_Canvas = null;
		}

		/// <summary>
		/// Where the element's vertices would be built; nothing calls it, since nothing is drawn.
		/// </summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}

		public virtual void SetNativeSize() { }

		public Rect GetPixelAdjustedRect()
		{
			return rectTransform != null ? rectTransform.rect : new Rect();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
