// Stand-in for the Unity engine (UnityEngine): Font, the text layout enums, UIVertex,
// TextGenerationSettings and TextGenerator. No glyphs exist here: a generator with a font measures
// text as if every character were half the font size wide; with no font it measures nothing, as
// the engine's does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum HorizontalWrapMode
	{
		Wrap = 0,
		Overflow = 1
	}

	public enum VerticalWrapMode
	{
		Truncate = 0,
		Overflow = 1
	}

	public sealed class Font : Object
	{
		public Font()
		{ }

		public Font(string name)
		{
			this.name = name;
		}

	}

	[Serializable]
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector2 uv2;

	}

	public struct TextGenerationSettings
	{
		public Font font;
		public Color color;
		public int fontSize;
		public float lineSpacing;
		public bool richText;
		public float scaleFactor;
		public FontStyle fontStyle;
		public TextAnchor textAnchor;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize;
		public int resizeTextMaxSize;
		public bool updateBounds;
		public VerticalWrapMode verticalOverflow;
		public HorizontalWrapMode horizontalOverflow;
		public Vector2 generationExtents;
		public Vector2 pivot;
	}

	public sealed class TextGenerator
	{
		private const float GlyphWidthPerFontSize = 0.5f;

		public TextGenerator()
		{ }

		/// <summary>
		/// The font size the last generation used; with best fit it is the largest size, from the
		/// maximum down to the minimum, at which the text fits the extents.
		/// </summary>
		public int fontSizeUsedForBestFit { get; private set; }

		internal bool Populate(string str, TextGenerationSettings settings)
		{
			str = str ?? string.Empty;
			int size = settings.fontSize;
			if (settings.font != null && settings.resizeTextForBestFit)
			{
				size = settings.resizeTextMaxSize;
				while (size > settings.resizeTextMinSize
					&& (Width(str, settings, size) > settings.generationExtents.x
						|| Height(str, settings, size) > settings.generationExtents.y))
				{
					size--;
				}
			}
			fontSizeUsedForBestFit = size;
			return settings.font != null;
		}

		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			var unwrapped = settings;
			unwrapped.horizontalOverflow = HorizontalWrapMode.Overflow;
			return Width(str ?? string.Empty, unwrapped, settings.fontSize);
		}

		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			return Height(str ?? string.Empty, settings, settings.fontSize);
		}

		private static float Scale(TextGenerationSettings settings)
		{
			return settings.scaleFactor > 0f ? settings.scaleFactor : 1f;
		}

		private static float Width(string str, TextGenerationSettings settings, int size)
		{
			if (settings.font == null)
				return 0f;
			int longest = 0;
			foreach (var line in Lines(str, settings, size))
				longest = Math.Max(longest, line);
			return longest * GlyphWidth(settings, size);
		}

		private static float Height(string str, TextGenerationSettings settings, int size)
		{
			if (settings.font == null)
				return 0f;
			float lineSpacing = settings.lineSpacing > 0f ? settings.lineSpacing : 1f;
			return Lines(str, settings, size).Count * size * Scale(settings) * lineSpacing;
		}

		private static float GlyphWidth(TextGenerationSettings settings, int size)
		{
			return size * GlyphWidthPerFontSize * Scale(settings);
		}

		/// <summary>
		/// The length of each line: one per '\n', and with wrapping as many as the extents' width
		/// holds.
		/// </summary>
		private static List<int> Lines(string str, TextGenerationSettings settings, int size)
		{
			var lines = new List<int>();
			float glyph = GlyphWidth(settings, size);
			int perLine = int.MaxValue;
			if (settings.horizontalOverflow == HorizontalWrapMode.Wrap && glyph > 0f && settings.generationExtents.x > 0f)
				perLine = Math.Max(1, (int)(settings.generationExtents.x / glyph));
			foreach (var paragraph in str.Split('\n'))
			{
				int length = paragraph.Length;
				while (length > perLine)
				{
					lines.Add(perLine);
					length -= perLine;
				}
				lines.Add(length);
			}
			return lines;
		}
	}
}
