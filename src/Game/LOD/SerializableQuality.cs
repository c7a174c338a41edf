using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Game.Diagnostics;

namespace Game.LOD
{
    /// <summary>
    /// Base class that can be serializable
    /// </summary>
    [Serializable]
    public abstract class SerializableQuality
    {
        /// <summary>
        /// Each entry is a properties level; QualityIndex orders them, and Level is the lookup key.
        /// </summary>
        public List<QualityProperties> settings = new List<QualityProperties>();
        
        [XmlIgnore]
        protected int _initialQualityIndexDiff; //!< the amount of changes that have been made to the values in the settings
        [XmlIgnore]
        protected QualityProperties _currentQuality; //!< the current settings of the system
        
        protected abstract QualityProperties CreateDefault();

        private int _minIndex;
        private int _maxIndex;

        protected SerializableQuality()
        {
        }

        /// <summary>
        /// Find returns null for an unknown key, which makes QualityIndex throw; the caller
        /// swallows that exception.
        /// </summary>
        public void Init(string minKey, string maxKey)
        {
            _minIndex = settings.Find(x => x.Level == minKey).QualityIndex;
            _maxIndex = settings.Find(x => x.Level == maxKey).QualityIndex;
        }

        /// <summary>
        /// When overriden in the inheriting classes allows to restrict switching between certain setting
        /// By default allows all switches within the restrictions of Min and Max settings
        /// </summary>
        public virtual bool CanQualityBeSwitched(QualityProperties oldOne, QualityProperties newOne)
        {
            return true;
        }

        public QualityProperties GetOriginalQuality()
        {
            // Uses the offset to recover the level the preset originally set before any runtime
            // switches.
            return settings.Find(qp => qp.QualityIndex == _currentQuality.QualityIndex - _initialQualityIndexDiff);
        }

        public virtual bool TryToUpQuality()
        {
            int diff = 1;
            QualityProperties target;
            // Levels rejected by CanQualityBeSwitched are skipped, and the search goes further up
            // until a gap in indices or the max bound.
            do
            {
                int targetIndex = _currentQuality.QualityIndex + diff;
                if (!IsIndexValid(targetIndex))
                    break;
                target = settings.Find(x => x.QualityIndex == targetIndex);
                if (target != null && CanQualityBeSwitched(_currentQuality, target))
                {
                    _initialQualityIndexDiff += diff;
                    Apply(target, false);
                    return true;
                }
                diff++;
            }
            while (target != null);

            return false;
        }

        public virtual bool TryToDegradeQuality()
        {
            int diff = 1;
            QualityProperties target;
            do
            {
                int targetIndex = _currentQuality.QualityIndex - diff;
                if (!IsIndexValid(targetIndex))
                    break;
                target = settings.Find(x => x.QualityIndex == targetIndex);
                if (target != null && CanQualityBeSwitched(_currentQuality, target))
                {
                    _initialQualityIndexDiff -= diff;
                    Apply(target, false);
                    return true;
                }
                diff++;
            }
            while (target != null);

            return false;
        }

        public QualityProperties GetSetting(string key)
        {
            return settings.Find(set => string.Compare(set.Level, key, StringComparison.Ordinal) == 0);
        }

        public QualityProperties GetSetting(int index)
        {
            return settings.Find(set => set.QualityIndex == index);
        }

        public QualityProperties GetCurrentSetting()
        {
            // Before any Apply, the first level in the list stands in as current.
            return _currentQuality ?? settings[0];
        }

        /// <summary>
        /// Applying setting using qualitySystem keys
        /// </summary>
        public void Apply(string key)
        {
            Apply(settings.Find(set => set.Level == key));
        }

        /// <summary>
        /// Used by switcher to alter the current index
        /// </summary>
        protected virtual void Apply(QualityProperties setting, bool resetQualityIndexDiff = true)
        {
            // Switcher calls pass false, so the baseline offset is kept; a preset or forced apply
            // resets it.
            if (resetQualityIndexDiff)
            {
                _initialQualityIndexDiff = 0;
            }
            _currentQuality = setting;
            Mail.MailMessenger.AddMessageToInbox(new QualityChangedMail(setting));
        }

        public void ForceSetting(int index)
        {
            // Indexes the list position, not QualityIndex; these are the same only when the list
            // is ordered by index from 0.
            Apply(settings[index], true);
        }
        
        private bool IsIndexValid(int targetIndex)
        {
            return targetIndex >= _minIndex && targetIndex <= _maxIndex;
        }
    }

    //-----v--------------------------v-----
    // Реализации настроек качества с унаследованного класса SerializableQuality -->
    //-----^--------------------------^-----

    #region SerializableQualities Implementations

    #region ShadowsQuality.cs
    
    [System.Serializable]
    public class ShadowsQuality : SerializableQuality
    {

	    /// <summary>
	    /// Default: shadows are disabled, with a single cascade setting of -1.
	    /// </summary>
	    protected override QualityProperties CreateDefault()
	    {
			//дефолтный класс - возвращаем отрубленные шадоусы
		    return new ShadowsProperties()
			    {
				    enabled = false, 
					ShadowCascadeSettings = new List<int>{-1}
			    };
	    }

	    /// <summary>
		/// Returns information about hw support
		/// This function will return false on DX9 with shaders unsupported without fallback.
		/// (for example on ATI X800 width NV2X fallbacks do not add fallback for unsupported shaders in the project to fix this)
		/// </summary>
	    public static bool IsSupported()
	    {
		    return SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth);
	    }

	    /// <summary>
		/// Для теней: переопределенне проверки переключения настроек
		/// Запрещаем задействование качества отключенного в итоговых настройках теней
		/// Кроме того, если допустимый минимум (minLevel) в этих настройках выключен - значит на этот случай будет использоваться максимум (maxLevel)
		/// Максимум всегда присутствует (enabled всегда true)
		/// </summary>
		public override bool CanQualityBeSwitched(QualityProperties oldOne, QualityProperties newOne)
		{
			// A runtime switch may never turn disabled shadows on.
			if (!(oldOne as ShadowsProperties).enabled && (newOne as ShadowsProperties).enabled)
				return false;
			// Shadows can be turned off only if the level the preset originally set allows
			// degrading to disabled.
			if (!(newOne as ShadowsProperties).enabled && !(GetOriginalQuality() as ShadowsProperties).canQualityBeDegradedToDisabled) 
				return false;
			return true;
		}
    }
    
    //-----v------------------v-----
    // Класс Параметров теней. --> 
    //-----^------------------^-----

    [System.Serializable]
    public class ShadowsProperties : QualityProperties
    {
        /// <summary>
        /// Нужен ли блюр.
        /// </summary>
        public bool blurEnabled;
        /// <summary>
        /// Индекс прохода для Blit`ов.
        /// </summary>
        public int FinalBlitPassIndex = 0;
        /// <summary>
        /// Шейдер Блюра.
        /// </summary>
        public string blurShader;
        /// <summary>
        /// Включены (Появляются) ли Тени.
        /// </summary>
        public bool enabled;
        /// <summary>
        /// Включают ли Тени черных кругов под юнита
        /// </summary>
        public bool blobShadowEnabled;
        /// <summary>
        /// Процентное соотношение каскадов. Нужно для того, чтобы задать какой кусок экрана будет занимать каждый
        ///  каскад. На настройках качества, выбирается такая комбинация, чтобы обеспечить 60FPS.
        /// </summary>
        public Vector4 splitPercentage;
        /// <summary>
        /// Размер текстуры, которая далее через сложные преобразования преобразуется в скрин единичную тень, для того
        ///  чтобы накладывать. Ставить сразу минимальный скрин-тени для того, чтобы не было лагов. Внутрь скрин-тени
        ///  каскадный рендер записывает результаты каскадных теней.
        /// </summary>
        public int screenShadowSize;
        /// <summary>
        /// Разрешено ли деградировать до полного исчезания теней
        /// </summary>
        public bool canQualityBeDegradedToDisabled;
        /// <summary>
        /// Сглаживание. 0, 2, 4 или 8. Expensive. В случае такой возможности лучше сделать отлоду и
        ///  отключить совсем на ультре-низких.
        /// </summary>
        public int shadowsAntialiasing = 0;
        /// <summary>
        /// Количество каскадов, которое может быть обработано за один кадр. (-1) все что есть.
        /// </summary>
        public int CascadesPerFrame;

        public List<BlurSettings> blurSettings = new List<BlurSettings>();
        public List<int> ShadowTexturesSize = new List<int>();

        public float tsmDistance = 100.0f;
        public float tsmPercentage = 60.0f;
        public float shadowsDistance = 0.75f;
        public float pcfValue = 1.0f;
        public int cascadesCount = 3;
        public List<int> ShadowCascadeSettings = new List<int>();
        
        private bool _shadowCascadesFoldout;
    }

    #endregion

    #region ShadersQuality.cs

    /// <summary>
    /// Параметры графики "Шейдеры".
    /// </summary>
    [System.Serializable]
    public class ShadersProperties : QualityProperties
    {
        /// <summary>
        /// Используются ли у шейдеров карты нормалей.
        /// </summary>
        public bool NormalMaps = false;
        /// <summary>
        /// Используется ли динамическое освещение.
        /// </summary>
        public bool DynamicLighting = false;
        /// <summary>
        /// Используется ли сложная вода.
        /// </summary>
        public bool ComplexWater = false;
        /// <summary>
        /// Используются ли сложные игровые эффекты.
        /// </summary>
        public bool ComplexGameEffects = false;
        /// <summary>
        /// Используются ли сложные меню эффекты.
        /// </summary>
        public bool ComplexMenuEffects = false;

        /// <summary>
        /// Максимальный доступный LOD.
        /// </summary>
        public int GlobalMaximumLOD;
    }

    [Serializable]
    public class ShadersQuality : SerializableQuality
    {
        #region constructor

        public ShadersQuality() { }

        #endregion

        #region overrides

        protected override QualityProperties CreateDefault()
        {
            return new ShadersProperties();
        }

        protected override void Apply(QualityProperties setting, bool resetQualityIndexDiff = true)
        {
            base.Apply(setting, resetQualityIndexDiff);

            // Sets the shader LOD limit for every shader along with the current level.
            Shader.globalMaximumLOD = (setting as ShadersProperties).GlobalMaximumLOD;
        }

        #endregion
    }

    #endregion

    #endregion
}
