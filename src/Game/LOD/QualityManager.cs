/*
 * Loads quality presets from a QualitySourcesContainer, picks a master preset for the device and
 * applies each of its settings. Init and UpdateSource both end in ApplyQualitiesData, which
 * rebuilds the cache keyed by properties type, chooses CurrentMasterQuality and calls
 * ApplyMasterQuality. ApplyMasterQuality moves the CommonQuality entry to the front, bounds each
 * setting between two other presets, applies it, optionally lowers textures one step and posts a
 * QualitySettingsUpdatedMessage. GetQualityProperties reads from that cache and falls back to a
 * default instance when a type is not cached.
 */
using System;
using System.Collections.Generic;
using Game.Core;
using Game.Diagnostics;
using Game.Mail;
using UnityEngine;
using Object = UnityEngine.Object;
namespace Game.LOD
{
    public sealed class QualityManager
    {
        public const string LogTag = "[QualityManager]";
        
        /// <summary>
        /// Keyed by the runtime type of each setting's current QualityProperties, so every setting
        /// must have a distinct properties type, as Dictionary.Add throws on a repeated key.
        /// </summary>
        private Dictionary<Type, SerializableQuality> _propertyToQualityCache = new Dictionary<Type, SerializableQuality>();
        /// <summary>
        /// Written through the out argument of GetAndroidDeviceClass in ChooseQualitySettings; when
        /// true, ApplyMasterQuality lowers texture quality, and the value is printed by
        /// GetCurrentQualityString.
        /// </summary>
        private bool _texturesSizeReduced = false;
        private readonly QualitySourcesContainer _sources;
        
        public QualityManager()
        {
            _sources = new QualitySourcesContainer();
        }
        
        public IPublicQualitiesData Data
        {
            get { return _sources.Data; }
        }
        
        public MasterQuality CurrentMasterQuality { get; private set; }

        /// <summary>
        /// Larger screen side regardless of orientation; a 1080x1920 portrait screen gives width
        /// 1920 and height 1080.
        /// </summary>
        public static int width
        {
            get
            {
                return Screen.width < Screen.height ? Screen.height : Screen.width;
            }
        }

        public static int height
        {
            get
            {
                return Screen.width < Screen.height ? Screen.width : Screen.height;
            }
        }

        /// <summary>
        /// Loads the initial source before applying; until then Data is the empty QualitiesData
        /// created by the container.
        /// </summary>
        public void Init()
        {
            _sources.SetupInitialSource();
            ApplyQualitiesData();
        }
        
        /// <summary>
        /// Settings are re-applied only when SetupSource reports that Data changed; for example,
        /// Skip returns false and leaves everything as is.
        /// </summary>
        public void UpdateSource(QualitySettingsUpdateInfo updateInfo)
        {
            if (_sources.SetupSource(updateInfo))
            {
                ApplyQualitiesData();
            }
        }

        /// <summary>
        /// Before the first apply, or outside play mode, the cache is empty and a default T is
        /// returned; otherwise `as T` gives null if the cached current setting is another type.
        /// </summary>
        public T GetQualityProperties<T>() where T : QualityProperties, new()
        {
            if (!_propertyToQualityCache.ContainsKey(typeof(T)))
            {
                return Game.Diagnostics.NativeUtils.CachedValuesContainer<T>.GetCache(DefaultPropCreator<T>, float.MaxValue);
            }
            return _propertyToQualityCache[typeof(T)].GetCurrentSetting() as T;
        }

        public string GetCurrentQualityString()
        {
            string res = string.Empty;

            foreach (KeyValuePair<Type, SerializableQuality> pair in _propertyToQualityCache)
            {
                // Keeps only the last dot-separated segment of the type name, giving lines such as
                // "ShadowsProperties:High".
                string[] typeSplit = pair.Key.ToString().Split('.');
                res += typeSplit[typeSplit.Length - 1] + ":" + pair.Value.GetCurrentSetting().Level + "\n";
            }

            res += "TextureSizeLowendsShift:" + _texturesSizeReduced;

            return res;

        }

        public static T DefaultPropCreator<T>() where T : QualityProperties, new()
        {
            return new T();
        }

        public QualitySettingsUpdateRequest GetRequestParams()
        {
            // The hash of the active source lets the server judge whether its settings are newer.
            return new QualitySettingsUpdateRequest(_sources.GetMd5Hash());
        }

        public void Apply()
        {
            // Re-applies the already chosen preset without reloading data or re-choosing it.
            ApplyMasterQuality();
        }

        #region Спагетти
        
        /// <summary>
        /// This is the central point for configuring machine settings
        /// </summary>
        private void ApplyQualitiesData()
        {
            // Outside play mode the cache and preset are left untouched.
            if (!Application.isPlaying) return;

            if (ApplicationContext.DynamicQualitySwitcher != null)
            {
                ApplicationContext.DynamicQualitySwitcher.ResetCounters();
            }

            // Cleared first because Add would throw for types still present from the previous
            // apply.
            _propertyToQualityCache.Clear();

            _sources.Data.Settings.ForEach(set => { _propertyToQualityCache.Add(set.GetCurrentSetting().GetType(), set); });

            ChooseQualitySettings();
            ApplyMasterQuality();
        }
		
        /// <summary>
        /// Selecting the appropriate setting
        /// </summary>
        private void ChooseQualitySettings()
        {
            _texturesSizeReduced = false;
            // The device class selects a preset name and also decides whether textures are
            // reduced.
            string settings = _sources.Data.AndroidDevicesMapper.GetSettingsForAndroidDevice(AndroidDeviceInfo.GetAndroidDeviceClass(out _texturesSizeReduced));
            if (string.IsNullOrEmpty(settings))
            {
                // Requires at least one preset, since indexing an empty list throws.
                settings = _sources.Data.Qualities[0].Name;
            }
            
            // Find returns null when no preset has this name; the first preset is used then.
            CurrentMasterQuality = _sources.Data.Qualities.Find(qual => qual.Name == settings) ?? _sources.Data.Qualities[0];
        }

        private void ApplyMasterQuality()
        {
            // Nothing is applied until ChooseQualitySettings has picked a preset.
            if (CurrentMasterQuality == null) return;
            //  Общие настройки применяются первыми
            int commonSettings = CurrentMasterQuality.Settings.FindIndex(a =>
                a.EffectQualityTypeName == typeof(CommonQuality).ToString());
            
            // Moving CommonQuality to index 0 applies it before all other settings; for [A, B,
            // Common] the list becomes [Common, A, B]. The preset's own list is changed, so later
            // calls find it at index 0 and skip the move.
            if (commonSettings != -1 && commonSettings != 0)
            {
                //  меняем местами первый элемент [0] и commonSettings
                var buffer = CurrentMasterQuality.Settings[commonSettings];
                CurrentMasterQuality.Settings.RemoveAt(commonSettings);
                CurrentMasterQuality.Settings.Insert(0, buffer);
            }

            string maxName = CurrentMasterQuality.MaxUpgradeName;
            string minName = CurrentMasterQuality.MinDegradeName;

            // An empty preset name yields a null list, and FindQualityLevel then returns the
            // setting's own level, so that bound equals the applied level.
            List<SettingValuePair> upSettings = string.IsNullOrEmpty(minName) ? null : _sources.Data.Qualities.Find(qual => qual.Name == minName).Settings;
            List<SettingValuePair> downSettings = string.IsNullOrEmpty(maxName) ? null : _sources.Data.Qualities.Find(qual => qual.Name == maxName).Settings;

            foreach (SettingValuePair masterQualitySetting in CurrentMasterQuality.Settings)
            {
                // A failing entry skips only that setting; the remaining ones are still applied.
                try
                {
                    string qualityType = masterQualitySetting.EffectQualityTypeName;
                    string defaultSetting = masterQualitySetting.EffectQualityLevel;
                    // The lower bound comes from the preset named by MinDegradeName and the upper
                    // bound from MaxUpgradeName, each falling back to the setting's own level.
                    string min = upSettings.FindQualityLevel(qualityType, defaultSetting);
                    string max = downSettings.FindQualityLevel(qualityType, defaultSetting);

                    // Matched by full type name, the same form stored in EffectQualityTypeName.
                    SerializableQuality targetSetting = _sources.Data.Settings.Find(setting => setting.GetType().ToString() == qualityType);
                    
                    // Init sets the index range before Apply, so later TryToUpQuality and
                    // TryToDegradeQuality stay inside it.
                    targetSetting.Init(min, max);
                    targetSetting.Apply(defaultSetting);
                }
                catch (Exception)
                {
					
                }
            }

            // Runs after all settings are applied, so textures step down from the level that was
            // just set.
            if (_texturesSizeReduced)
            {
                ReduceTextureQuality();
            }

            MailMessenger.AddMessageToInbox(new QualitySettingsUpdatedMessage(CurrentMasterQuality));
        }

        private void ReduceTextureQuality()
        {
            // Throws when the data has no TexturesQuality setting.
            TexturesQuality textureSettings = _sources.Data.Settings.Find(set => set is TexturesQuality) as TexturesQuality;
			if (textureSettings == null)
                throw new NullReferenceException("Error parsing TexturesQuality");
            // When a lower permitted level exists, ForceSetting re-applies it with the index
            // difference reset; ForceSetting indexes settings by list position, so this assumes
            // QualityIndex equals that position.
            if (textureSettings.TryToDegradeQuality())
            {
                try
                {
                    textureSettings.ForceSetting(textureSettings.GetCurrentSetting().QualityIndex);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion
    }
}
