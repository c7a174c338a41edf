// Stand-in for the Unity engine (UnityEngine.UI): Text, which holds its string and font settings
// and measures itself through TextGenerator; nothing is drawn.
using System;

namespace UnityEngine.UI
{
	public class Text : MaskableGraphic, ILayoutElement
	{
		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
		[SerializeField] private bool m_BestFit;
		[SerializeField] private int m_MinSize = 10;
		[SerializeField] private int m_MaxSize = 40;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] private bool m_RichText = true;
		[SerializeField] private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
		[SerializeField] private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
		[SerializeField] private float m_LineSpacing = 1f;
		[SerializeField] protected string m_Text = string.Empty;

		[NonSerialized] private TextGenerator m_TextCache;
		[NonSerialized] private TextGenerator m_TextCacheForLayout;

		protected Text()
		{ }

		/// <summary>
		/// The generator of the last population (best fit, line count); it is run again on each
		/// read, since nothing rebuilds the text on a canvas here.
		/// </summary>
		public TextGenerator cachedTextGenerator
		{
			get
			{
				if (m_TextCache == null)
					m_TextCache = new TextGenerator();
				var rect = rectTransform != null ? rectTransform.rect : new Rect();
				m_TextCache.Populate(text, GetGenerationSettings(rect.size));
				return m_TextCache;
			}
		}

		private TextGenerator cachedTextGeneratorForLayout
		{
			get { return m_TextCacheForLayout ?? (m_TextCacheForLayout = new TextGenerator()); }
		}

		public override Texture mainTexture
		{
			// Always null in this stub; Unity's Text returns the font material's texture when
			// there is one.
			get { return null; }
		}

		public Font font
		{
			get { return m_Font; }
			set
			{
				if (m_Font == value)
					return;
				m_Font = value;
				SetAllDirty();
			}
		}

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(m_Text))
						return;
					m_Text = string.Empty;
					SetVerticesDirty();
				}
				else if (m_Text != value)
				{
					m_Text = value;
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public bool resizeTextForBestFit
		{
			get { return m_BestFit; }
			set { if (m_BestFit != value) { m_BestFit = value; SetVerticesDirty(); SetLayoutDirty(); } }
		}

		public int resizeTextMaxSize
		{
			get { return m_MaxSize; }
			set { if (m_MaxSize != value) { m_MaxSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
		}

		public TextAnchor alignment
		{
			get { return m_Alignment; }
			set { if (m_Alignment != value) { m_Alignment = value; SetVerticesDirty(); SetLayoutDirty(); } }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { if (m_FontSize != value) { m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } }
		}

		public float lineSpacing
		{
			get { return m_LineSpacing; }
			set { if (m_LineSpacing != value) { m_LineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } }
		}

		public FontStyle fontStyle
		{
			get { return m_FontStyle; }
			set { if (m_FontStyle != value) { m_FontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } }
		}

		private float pixelsPerUnit
		{
			get
			{
				var localCanvas = canvas;
				// This stub always uses the canvas scale factor. Unity's Text does so only for a
				// dynamic font or no font; for other fonts it divides the font's own size by
				// fontSize.
				return localCanvas != null ? localCanvas.scaleFactor : 1f;
			}
		}

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			var settings = new TextGenerationSettings();
			settings.generationExtents = extents;
			// Set here for any font; Unity's Text fills size, min size and max size only for a
			// dynamic font.
			settings.fontSize = m_FontSize;
			settings.resizeTextMinSize = m_MinSize;
			settings.resizeTextMaxSize = m_MaxSize;
			settings.textAnchor = m_Alignment;
			settings.scaleFactor = pixelsPerUnit;
			settings.color = color;
			settings.font = m_Font;
			settings.pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f);
			settings.richText = m_RichText;
			settings.lineSpacing = m_LineSpacing;
			settings.fontStyle = m_FontStyle;
			settings.resizeTextForBestFit = m_BestFit;
			settings.updateBounds = false;
			settings.horizontalOverflow = m_HorizontalOverflow;
			settings.verticalOverflow = m_VerticalOverflow;
			return settings;
		}

		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }

		public virtual float minWidth
		{
			get { return 0f; }
		}

		public virtual float preferredWidth
		{
			get
			{
				var settings = GetGenerationSettings(Vector2.zero);
				return cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, settings) / pixelsPerUnit;
			}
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
			get
			{
				var rect = rectTransform != null ? rectTransform.rect : new Rect();
				var settings = GetGenerationSettings(new Vector2(rect.size.x, 0f));
				return cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, settings) / pixelsPerUnit;
			}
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
}
