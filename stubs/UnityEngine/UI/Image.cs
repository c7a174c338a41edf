// Stand-in for the Unity engine (UnityEngine.UI): Image and RawImage, which hold their sprite or
// texture and fill settings; nothing is drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic, ILayoutElement
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled
		}

		[SerializeField] private Sprite m_Sprite;
		[System.NonSerialized] private Sprite m_OverrideSprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[Range(0, 1)] [SerializeField] private float m_FillAmount = 1f;

		protected Image()
		{ }

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
					return;
				m_Sprite = value;
				SetAllDirty();
			}
		}

		/// <summary>
		/// Shown instead of sprite while set; reading it gives sprite when none is set.
		/// </summary>
		public Sprite overrideSprite
		{
			get { return m_OverrideSprite == null ? sprite : m_OverrideSprite; }
			set
			{
				if (m_OverrideSprite == value)
					return;
				m_OverrideSprite = value;
				SetAllDirty();
			}
		}

		public Type type
		{
			get { return m_Type; }
			set { if (m_Type != value) { m_Type = value; SetVerticesDirty(); } }
		}

		/// <summary>
		/// Kept between 0 and 1.
		/// </summary>
		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				value = Mathf.Clamp01(value);
				if (m_FillAmount == value)
					return;
				m_FillAmount = value;
				SetVerticesDirty();
			}
		}

		public override Texture mainTexture
		{
			get
			{
				var activeSprite = overrideSprite;
				return activeSprite != null ? activeSprite.texture : null;
			}
		}

		/// <summary>
		/// Brings the fill back into range, as the engine does after loading.
		/// </summary>
		public virtual void OnAfterDeserialize()
		{
			m_FillAmount = Mathf.Clamp01(m_FillAmount);
		}

		/// <summary>
		/// Sizes the rect to the sprite's pixel size.
		/// </summary>
		public override void SetNativeSize()
		{
			var activeSprite = overrideSprite;
			if (activeSprite == null || rectTransform == null)
				return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(activeSprite.rect.width, activeSprite.rect.height);
			SetAllDirty();
		}

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }

		public virtual float minWidth
		{
			get { return 0f; }
		}

		public virtual float preferredWidth
		{
			get { return overrideSprite != null ? overrideSprite.rect.width : 0f; }
		}

		public virtual float flexibleWidth
		{
			get { return -1f; }
		}

		public virtual float minHeight
		{
			get { return 0f; }
		}

		public virtual float preferredHeight
		{
			get { return overrideSprite != null ? overrideSprite.rect.height : 0f; }
		}

		public virtual float flexibleHeight
		{
			get { return -1f; }
		}

		public virtual int layoutPriority
		{
			get { return 0; }
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;

		protected RawImage()
		{ }

		public override Texture mainTexture
		{
			get { return m_Texture; }
		}

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
					return;
				m_Texture = value;
				SetVerticesDirty();
				SetMaterialDirty();
			}
		}

	}
}
