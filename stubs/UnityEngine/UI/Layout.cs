// Stand-in for the Unity engine (UnityEngine.UI): the layout interfaces, LayoutElement, the layout
// groups, ContentSizeFitter, AspectRatioFitter and LayoutRebuilder. The groups hold their settings;
// a horizontal group lays its children out in a row (the others do not arrange theirs); a content
// size fitter sizes its rect to the preferred or minimum size of the layout elements on it.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		void CalculateLayoutInputHorizontal();
		void CalculateLayoutInputVertical();
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
		int layoutPriority { get; }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	public interface ILayoutGroup : ILayoutController
	{ }

	public interface ILayoutSelfController : ILayoutController
	{ }

	public interface ILayoutIgnorer
	{
		bool ignoreLayout { get; }
	}

	[RequireComponent(typeof(RectTransform))]
	[ExecuteInEditMode]
	public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
	{
		[SerializeField] private bool m_IgnoreLayout;
		[SerializeField] private float m_MinWidth = -1;
		[SerializeField] private float m_MinHeight = -1;
		[SerializeField] private float m_PreferredWidth = -1;
		[SerializeField] private float m_PreferredHeight = -1;
		[SerializeField] private float m_FlexibleWidth = -1;
		[SerializeField] private float m_FlexibleHeight = -1;
		[SerializeField] private int m_LayoutPriority = 1;

		protected LayoutElement()
		{ }

		/// <summary>
		/// These setters only store the value; Unity's also mark the layout for rebuild when it
		/// changes.
		/// </summary>
		public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
		public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
		public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
		public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
		public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
		public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { m_FlexibleHeight = value; } }
		public virtual int layoutPriority { get { return m_LayoutPriority; } set { m_LayoutPriority = value; } }
	}

	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();
		[SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		protected LayoutGroup()
		{ }

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
		public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }

		public virtual void CalculateLayoutInputHorizontal() { }
		public abstract void CalculateLayoutInputVertical();
		/// <summary>
		/// Only the padding here; Unity adds the sizes of the children measured in the
		/// CalculateLayoutInput passes.
		/// </summary>
		public virtual float minWidth { get { return padding.horizontal; } }
		public virtual float preferredWidth { get { return padding.horizontal; } }
		public virtual float flexibleWidth { get { return -1; } }
		public virtual float minHeight { get { return padding.vertical; } }
		public virtual float preferredHeight { get { return padding.vertical; } }
		public virtual float flexibleHeight { get { return -1; } }
		public virtual int layoutPriority { get { return 0; } }
		public abstract void SetLayoutHorizontal();
		public abstract void SetLayoutVertical();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;

		public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
	}

	/// <summary>
	/// Lays its active children out in a row from its left edge after its padding, spacing them,
	/// each at the preferred width its LayoutElement gives, else at its own width; its preferred
	/// width is the row's. The children keep their heights and vertical places.
	/// </summary>
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		private float m_RowWidth;

		protected HorizontalLayoutGroup()
		{ }

		public override float preferredWidth { get { return m_RowWidth; } }

		private List<RectTransform> Row()
		{
			var row = new List<RectTransform>();
			foreach (Transform child in transform)
			{
				var ignorer = child.GetComponent<ILayoutIgnorer>();
				if (child is RectTransform rect && child.gameObject.activeInHierarchy && (ignorer == null || !ignorer.ignoreLayout))
					row.Add(rect);
			}
			return row;
		}

		private static float Width(RectTransform child)
		{
			var element = child.GetComponent<LayoutElement>();
			// Reads only a LayoutElement; Unity asks every layout element on the child, takes the
			// highest-priority value, and never goes below the minimum width.
			return element != null && element.preferredWidth >= 0 ? element.preferredWidth : child.rect.width;
		}

		public override void CalculateLayoutInputHorizontal()
		{
			var row = Row();
			m_RowWidth = padding.horizontal + spacing * Mathf.Max(0, row.Count - 1);
			foreach (var child in row)
				m_RowWidth += Width(child);
		}

		public override void CalculateLayoutInputVertical() { }

		public override void SetLayoutHorizontal()
		{
			// childAlignment is not used here: the row always starts at the left padding. Unity
			// also shares leftover width out by flexible widths, and this stub does not.
			float x = ((RectTransform)transform).rect.xMin + padding.left;
			foreach (var child in Row())
			{
				float width = Width(child);
				child.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
				child.anchoredPosition = new Vector2(x + width * child.pivot.x, child.anchoredPosition.y);
				x += width + spacing;
			}
		}

		public override void SetLayoutVertical() { }
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		protected VerticalLayoutGroup()
		{ }

		/// <summary>
		/// Empty, so the children keep their places; Unity stacks them in a column.
		/// </summary>
		public override void CalculateLayoutInputVertical() { }
		public override void SetLayoutHorizontal() { }
		public override void SetLayoutVertical() { }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] protected int m_ConstraintCount = 2;

		protected GridLayoutGroup()
		{ }

		/// <summary>
		/// At least 1.
		/// </summary>
		public int constraintCount
		{
			get { return m_ConstraintCount; }
			set { m_ConstraintCount = Mathf.Max(1, value); }
		}

		/// <summary>
		/// Empty, so the children keep their places; Unity places them in a grid of cells.
		/// </summary>
		public override void CalculateLayoutInputVertical() { }
		public override void SetLayoutHorizontal() { }
		public override void SetLayoutVertical() { }
	}

	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	public class ContentSizeFitter : UIBehaviour, ILayoutSelfController
	{
		public enum FitMode
		{
			Unconstrained,
			MinSize,
			PreferredSize
		}

		[SerializeField] protected FitMode m_HorizontalFit = FitMode.Unconstrained;
		[SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;

		protected ContentSizeFitter()
		{ }

		public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
		public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }

		public virtual void SetLayoutHorizontal()
		{
			HandleSelfFittingAlongAxis(0);
		}

		public virtual void SetLayoutVertical()
		{
			HandleSelfFittingAlongAxis(1);
		}

		/// <summary>
		/// Sizes the rect to the largest minimum or preferred size that a layout element on this
		/// object gives for the axis.
		/// </summary>
		private void HandleSelfFittingAlongAxis(int axis)
		{
			FitMode fitting = axis == 0 ? horizontalFit : verticalFit;
			var rectTransform = GetComponent<RectTransform>();
			if (fitting == FitMode.Unconstrained || rectTransform == null)
				return;
			float size = 0f;
			foreach (var component in GetComponents<Component>())
			{
				var element = component as ILayoutElement;
				var behaviour = component as Behaviour;
				if (element == null || (behaviour != null && !behaviour.isActiveAndEnabled))
					continue;
				float value;
				if (fitting == FitMode.MinSize)
					value = axis == 0 ? element.minWidth : element.minHeight;
				else
					value = Mathf.Max(axis == 0 ? element.minWidth : element.minHeight, axis == 0 ? element.preferredWidth : element.preferredHeight);
				// Every active element counts here, whatever its layoutPriority; Unity takes
				// values only from the elements of the highest priority.
				size = Mathf.Max(size, value);
			}
			rectTransform.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, size);
		}
	}

	[ExecuteInEditMode]
	[RequireComponent(typeof(RectTransform))]
	[DisallowMultipleComponent]
	public class AspectRatioFitter : UIBehaviour, ILayoutSelfController
	{
		[SerializeField] private float m_AspectRatio = 1;

		protected AspectRatioFitter()
		{ }

		public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }

		/// <summary>
		/// Empty, so the rect keeps its size; Unity resizes it to keep the aspect ratio, following
		/// its aspect mode.
		/// </summary>
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public class LayoutRebuilder
	{
		/// <summary>
		/// Nothing lays the canvas out at the end of a frame here, so a mark does nothing; code that
		/// needs the layout calls ForceRebuildLayoutImmediate.
		/// </summary>
		public static void MarkLayoutForRebuild(RectTransform rect)
		{ }

		/// <summary>
		/// Runs the layout pass over rect and its active children as the engine does: each
		/// element's horizontal inputs (children first), then the controllers' horizontal layout
		/// (parents first), then the same vertically.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null)
				return;
			ForEachInputChildrenFirst(layoutRoot, e => e.CalculateLayoutInputHorizontal());
			ForEachControllerParentsFirst(layoutRoot, c => c.SetLayoutHorizontal());
			ForEachInputChildrenFirst(layoutRoot, e => e.CalculateLayoutInputVertical());
			ForEachControllerParentsFirst(layoutRoot, c => c.SetLayoutVertical());
		}

		private static List<T> ActiveComponents<T>(Transform t) where T : class
		{
			var result = new List<T>();
			if (!t.gameObject.activeInHierarchy)
				return result;
			foreach (var component in t.GetComponents<Component>())
			{
				var behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
					continue;
				if (component is T item)
					result.Add(item);
			}
			return result;
		}

		private static void ForEachInputChildrenFirst(Transform t, System.Action<ILayoutElement> action)
		{
			// Visits every descendant; Unity skips a subtree whose root has none of the layout
			// components that the pass uses.
			for (int i = 0; i < t.childCount; i++)
				ForEachInputChildrenFirst(t.GetChild(i), action);
			foreach (var element in ActiveComponents<ILayoutElement>(t))
				action(element);
		}

		private static void ForEachControllerParentsFirst(Transform t, System.Action<ILayoutController> action)
		{
			var controllers = ActiveComponents<ILayoutController>(t);
			foreach (var controller in controllers)
			{
				if (controller is ILayoutSelfController)
					action(controller);
			}
			foreach (var controller in controllers)
			{
				if (!(controller is ILayoutSelfController))
					action(controller);
			}
			for (int i = 0; i < t.childCount; i++)
				ForEachControllerParentsFirst(t.GetChild(i), action);
		}
	}
}
