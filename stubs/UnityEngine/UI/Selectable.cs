// Stand-in for the Unity engine (UnityEngine.UI): Selectable, the base of the controls, and its
// Navigation and SpriteState settings. It keeps interactable and the selection; the transitions
// draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation : IEquatable<Navigation>
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		[SerializeField] private Mode m_Mode;

		public Mode mode { get { return m_Mode; } set { m_Mode = value; } }

		public static Navigation defaultNavigation
		{
			get { return new Navigation { m_Mode = Mode.Automatic }; }
		}

		public bool Equals(Navigation other)
		{
			return mode == other.mode;
		}
	}

	[Serializable]
	public struct SpriteState : IEquatable<SpriteState>
	{
		[SerializeField] private Sprite m_HighlightedSprite;

		public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }

		public bool Equals(SpriteState other)
		{
			return highlightedSprite == other.highlightedSprite;
		}
	}

	[Serializable]
	public struct ColorBlock : IEquatable<ColorBlock>
	{
		[SerializeField] private Color m_NormalColor;
		[SerializeField] private Color m_HighlightedColor;
		[SerializeField] private Color m_PressedColor;
		[SerializeField] private Color m_DisabledColor;

		public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
		public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
		public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
		public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }

		internal static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					m_NormalColor = new Color32(255, 255, 255, 255),
					m_HighlightedColor = new Color32(245, 245, 245, 255),
					m_PressedColor = new Color32(200, 200, 200, 255),
					m_DisabledColor = new Color32(200, 200, 200, 128)
				};
			}
		}

		public bool Equals(ColorBlock other)
		{
			return normalColor == other.normalColor
				&& highlightedColor == other.highlightedColor
				&& pressedColor == other.pressedColor
				&& disabledColor == other.disabledColor;
		}
	}

	[SelectionBase]
	[DisallowMultipleComponent]
	public class Selectable : UIBehaviour,
		IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
		ISelectHandler, IDeselectHandler
	{
		private static readonly List<Selectable> s_List = new List<Selectable>();

		[SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] private SpriteState m_SpriteState;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private Graphic m_TargetGraphic;

		[NonSerialized] private bool isPointerInside;
		[NonSerialized] private bool isPointerDown;

		protected Selectable()
		{ }

		/// <summary>
		/// Every active and enabled Selectable, in the order they were enabled.
		/// </summary>
		public static List<Selectable> allSelectables
		{
			get { return s_List; }
		}

		public Navigation navigation
		{
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
		}

		public SpriteState spriteState
		{
			get { return m_SpriteState; }
			set { m_SpriteState = value; }
		}

		/// <summary>
		/// Turning it off while selected gives up the selection.
		/// </summary>
		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				if (m_Interactable == value)
					return;
				m_Interactable = value;
				if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
					EventSystem.current.SetSelectedGameObject(null);
			}
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		/// <summary>
		/// Interactable, and no CanvasGroup above it turns interaction off.
		/// </summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			// Walks every ancestor. Here a CanvasGroup with ignoreParentGroups does not stop the
			// walk; in Unity, groups above such a group no longer count.
			for (var t = transform; t != null; t = t.parent)
			{
				foreach (var group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled)
						continue;
					if (!group.interactable)
						return false;
				}
			}
			return true;
		}

		protected bool IsPressed()
		{
			return IsActive() && isPointerInside && isPointerDown;
		}

		protected override void Awake()
		{
			if (m_TargetGraphic == null)
				m_TargetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_List.Add(this);
		}

		protected override void OnDisable()
		{
			s_List.Remove(this);
			isPointerInside = false;
			isPointerDown = false;
			base.OnDisable();
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
				return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		/// <summary>
		/// A left press on an interactable control selects it when navigation allows.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			isPointerDown = false;
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			isPointerInside = true;
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			isPointerInside = false;
		}

		/// <summary>
		/// Both are empty, so no selected state is kept; Unity records it and moves the control to
		/// its selected transition.
		/// </summary>
		public virtual void OnSelect(BaseEventData eventData) { }

		public virtual void OnDeselect(BaseEventData eventData) { }
	}
}
