using System;
using System.Collections.Generic;

namespace Game.LOD
{
    /// <summary>
    /// Класс обеспечивающий работу с различными источниками данных для кавлити-менеджера
    /// Обеспечивает загрузку данных из источников и контролирует действия по сохранению нового кеша с данными
    /// Осуществляет выбор корректного источника данных для качества
    /// </summary>
    public class QualitySourcesContainer
    {
        /// <summary>
        /// Never null; a failed load leaves an empty QualitiesData in its place.
        /// </summary>
        public QualitiesData Data { get; private set; }

        private readonly EmbeddedQualityDataSource _embeddedSource = new EmbeddedQualityDataSource();
        private readonly CachedQualityDataSource _cacheSource = new CachedQualityDataSource();
        
        private QualityDataSourceBase _activeSource;
        /// <summary>
        /// Cache data is accepted only with this format version; the value is -1 when the embedded
        /// data fails to load.
        /// </summary>
        private int _embeddedFormatVersion;

        public QualitySourcesContainer()
        {
            Data = new QualitiesData();
        }

        /// <summary>
        /// Выбор источника информации о свойствах качества при запуске.
        /// Выбирается сначала кеш. При успешной загрузке нового источника, который используется при следующем старте)
        /// В другом случае выбирается встроенный. Кеш сбрасывается, если формат не совпадает.
        /// </summary>
        public void SetupInitialSource()
        {
            // The embedded data is loaded first because its format version is the one the cache is
            // checked against.
            QualitiesData embeddedData = _embeddedSource.Load();
            if (embeddedData == null)
            {
                OnEmbeddedDataFallback();
                return;
            }

            _embeddedFormatVersion = embeddedData.FormatVersion;

            QualitiesData cacheData = _cacheSource.Load();
            // A cache with a different format is deleted rather than used.
            if (cacheData != null && cacheData.FormatVersion == _embeddedFormatVersion)
            {
                _activeSource = _cacheSource;
                Data = cacheData;
            }
            else
            {
                //есть данные, но невалидные. Удаляем
                _cacheSource.Clear();
                _activeSource = _embeddedSource;
                Data = embeddedData;
            }
        }

        /// <summary>
        /// Настройка источника данных по качеству в зависимости от полученных с сервера данных.
        /// При успешном обновлении свойств качества - сообщает возможность перезагрузить данные.
        /// </summary>
        public bool SetupSource(QualitySettingsUpdateInfo updateInfo)
        {
            switch (updateInfo.Code)
            {
                //ничего не делаем
                case QualitySettingsUpdateInfo.UpdateAction.Skip:
                    return false;

                //если кеш был активен - сбрасываем кеш, переключаемся на встроенный и загружаем, если получается
                case QualitySettingsUpdateInfo.UpdateAction.DiscardCache:
                    // When the embedded source is already active, the cache is still cleared, but
                    // the data is unchanged, so false is returned.
                    if (_activeSource == _cacheSource)
                    {
                        _cacheSource.Clear();
                        _activeSource = _embeddedSource;
                        LoadActiveSource();
                        return true;
                    }
                    _cacheSource.Clear();
                    return false;

                //Проверяем, подходит ли формат полученных настроек, если все ок - активируем наш новый источник кеша
                case QualitySettingsUpdateInfo.UpdateAction.UseNewCache:
                    // Invalid contents leave the current cache and data untouched.
                    if (!IsValidVersion(updateInfo.Contents))
                        return false;
                    // Clear comes before SaveNew so that no stale cache file remains alongside the
                    // new one.
                    _cacheSource.Clear();
                    _cacheSource.SaveNew(updateInfo.Contents);
                    _activeSource = _cacheSource;
                    LoadActiveSource();
                    return true;

                case QualitySettingsUpdateInfo.UpdateAction.ForceCache:
                    // No validation is done here; a cache that fails to load falls back to the
                    // embedded source inside LoadActiveSource.
                    _activeSource = _cacheSource;
                    LoadActiveSource();
                    return true;

                //переключаемся на встроенный источник
                case QualitySettingsUpdateInfo.UpdateAction.ForceEmbedded:
                    _activeSource = _embeddedSource;
                    LoadActiveSource();
                    return true;
            }

            return false;
        }

        public string GetMd5Hash()
        {
            return _activeSource.GetMd5Hash();
        }

        private bool IsValidVersion(string contents)
        {
            bool res;
            try
            {
                //пытаемся десериализовать контент - свойства качества должны быть корректны для чтения
                List<Type> usedTypes = _embeddedSource.GetUsedTypes() ?? new List<Type>();
                QualitiesData data = SerializationUtils<QualitiesData>.DeserializeXmlString(contents, usedTypes.ToArray());

                //пока так - игнорируем все кроме формат вресии.
                //в будущем можно менять формат и это будет провоцировать подгрузку новых настроек со встроенного источника
                //данные из сети нас при этом устроят, если считаются корректными.
                if (data != null && data.FormatVersion != _embeddedFormatVersion)
                    res = false;
                else
                    res = true;
            }
            catch (Exception)
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Загружает данные из активного источника. Если не удалось загрузить - переключается на резервный источник и загружает свойства из него.
        /// </summary>
        private void LoadActiveSource()
        {
            QualitiesData data = _activeSource.Load();
            if (data == null)
            {
                // A failed cache load falls back to the embedded source; a failed embedded load
                // resets to empty data.
                if (_activeSource is CachedQualityDataSource)
                {
                    OnCacheDataFallback();
                }
                else
                {
                    OnEmbeddedDataFallback();
                }
            }
            else
            {
                Data = data;
            }
        }

        /// <summary>
        /// Кеш лодовский по какой-то причине не загрузился в функции LoadActiveSource.
        /// Надо пробовать загрузить резервную копию - встроенный источник
        /// </summary>
        private void OnCacheDataFallback()
        {
            _activeSource = _embeddedSource;
            LoadActiveSource();
        }

        /// <summary>
        /// Встроенный источник по какой-то причине не загрузился в функциях LoadActiveSource или SetupInitialSource
        /// </summary>
        private void OnEmbeddedDataFallback()
        {
            // Empty data plus version -1 ensures no cached data can match the format later.
            Data = new QualitiesData();
            _embeddedFormatVersion = -1;
            _activeSource = _embeddedSource;
            _cacheSource.Clear();
        }
    }
}
