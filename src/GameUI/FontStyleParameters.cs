/*
 * Text style asset whose properties fall back to a parent asset. Each final getter returns the
 * local value when its override flag is set or there is no parent, and otherwise asks the parent.
 * Lookups therefore walk up the chain until they reach an override or the root. Font size can also
 * vary with the current localization language through languageSizes, and the nested Use classes
 * pair each value with its override flag.
 */
using System;
using UnityEngine;
using Game.Localization;

namespace GameUI
{
    public class FontStyleParameters : ScriptableObject
    {
        /// <summary>
        /// Style whose final values are used for every property this asset does not override.
        /// </summary>
        public FontStyleParameters parent;
        public FontUse font;
        public SizeIntUse fontSize;
        public SizeUse lineSpacing;
        public AligmentUse aligment;
        /// <summary>
        /// Color defaults to white, and shadow and outline to black, each with the override flag
        /// off until it is set.
        /// </summary>
        public ColorUse color = new ColorUse(Color.white);
        public ColorUse shadow = new ColorUse(Color.black);
        public ColorUse outline = new ColorUse(Color.black);
        /// <summary>
        /// Per-language font sizes; when non-empty, finalFontSize returns a separate copy instead
        /// of fontSize itself.
        /// </summary>
        public LanguageSize[] languageSizes;
        /// <summary>
        /// Working copy returned by finalFontSize when language sizes exist, so a language size
        /// never overwrites the serialized fontSize.
        /// </summary>
        private SizeIntUse _fontSize;

        private LanguageSize _selectedLanguageSize;

        /// <summary>
        /// For example, a child without a font override whose parent sets one resolves to the
        /// parent's font; at the root the local value is returned even when its flag is off.
        /// </summary>
        public FontUse finalFont
        {
            get
            {
                if (font.overrideParam || parent == null)
                {
                    return font;
                }
                else
                {
                    return parent.finalFont;
                }
            }
        }
        /// <summary>
        /// With language sizes, a fresh copy flagged as override is made when none exists or when
        /// the cached reference is fontSize itself, as after a call made with no language sizes.
        /// When no language entry is selected, or the selected one is for another language, the
        /// size is reset to the base and then replaced by the first entry naming the current
        /// language. For example, base 24 with an entry of 20 for the current language gives 20,
        /// and any other language gives 24.
        /// </summary>
        public SizeIntUse finalFontSize
        {
            get
            {

                if (fontSize.overrideParam || parent == null)
                {
                    if (languageSizes != null && languageSizes.Length > 0)
                    {
                        if (_fontSize == null || ReferenceEquals(_fontSize, fontSize))
                        {
                            _fontSize = new SizeIntUse(true, fontSize.size);
                        }
                        if (_selectedLanguageSize == null || _selectedLanguageSize.langName != Localization.Language)
                        {
                            _fontSize.size = fontSize.size;
                            foreach (var languageSize in languageSizes)
                            {
                                if (languageSize.langName == Localization.Language)
                                {
                                    _fontSize.size = languageSize.size;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        _fontSize = fontSize;
                    }
                    return _fontSize;
                }
                else
                {
                    return parent.finalFontSize;
                }
            }
        }
        public SizeUse finalLineSpacing
        {
            get
            {
                if (lineSpacing.overrideParam || parent == null)
                {
                    return lineSpacing;
                }
                else
                {
                    return parent.finalLineSpacing;
                }
            }
        }
        public AligmentUse finalAligment
        {
            get
            {
                if (aligment.overrideParam || parent == null)
                {
                    return aligment;
                }
                else
                {
                    return parent.finalAligment;
                }
            }
        }
        public ColorUse finalColor
        {
            get
            {
                if (color.overrideParam || parent == null)
                {
                    return color;
                }
                else
                {
                    return parent.finalColor;
                }
            }
        }
        public ColorUse finalShadow
        {
            get
            {
                if (shadow.overrideParam || parent == null)
                {
                    return shadow;
                }
                else
                {
                    return parent.finalShadow;
                }
            }
        }
        public ColorUse finalOutline
        {
            get
            {
                if (outline.overrideParam || parent == null)
                {
                    return outline;
                }
                else
                {
                    return parent.finalOutline;
                }
            }
        }

        /// <summary>
        /// The override flag decides both whether this asset's value wins over the parent and
        /// whether FontStyle writes the value.
        /// </summary>
        public class Use
        {
            public bool overrideParam;
        }

        [Serializable]
        public class FontUse : Use
        {
            public Font font;
        }

        [Serializable]
        public class SizeUse : Use
        {
            /// <summary>
            /// Starts at 1 unless a constructor sets it.
            /// </summary>
            public float size = 1;

            public SizeUse(float size)
            {
                this.size = size;
            }

            /// <summary>
            /// Also sets the override flag, which the one-argument form leaves false.
            /// </summary>
            public SizeUse(bool use, float size)
            {
                overrideParam = use;
                this.size = size;
            }
        }

        [Serializable]
        public class SizeIntUse : Use
        {
            public int size = 1;

            public SizeIntUse(int size)
            {
                this.size = size;
            }
            public SizeIntUse(bool use, int size)
            {
                overrideParam = use;
                this.size = size;
            }
        }

        [Serializable]
        public class ColorUse : Use
        {
            public Color color = Color.white;

            public ColorUse(Color color)
            {
                this.color = color;
            }

            public ColorUse(bool use, Color color)
            {
                overrideParam = use;
                this.color = color;
            }
        }

        [Serializable]
        public class EnableUse : Use
        {
            public bool enable;
        }

        [Serializable]
        public class AligmentUse : Use
        {
            public TextAnchor aligment = TextAnchor.MiddleCenter;
        }

        [Serializable]
        public class LanguageSize
        {
            public string langName;
            public int size;
        }
    }
}
