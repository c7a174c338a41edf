/*
 * Service wrapper that creates and initializes a QualityManager in Begin and exposes its data and
 * settings to the rest of the game. UpdateFromServer sends the manager's hash and passes the
 * response to UpdateSource, which re-applies settings only if the data changed.
 */
using System.Collections.Generic;
using BattleMechs.Client;
using Game.Core;
using Game.LOD;
using Scripts.Utils;

namespace Game.LOD
{
    /// <summary>
    /// This service manage MechBattles behaviour for dynamic LOD
    /// </summary>
    public class QualityService : Service
    {
        private Holder _holder;
        private QualityManager _qualityManager;

        /// <summary>
        /// Every getter dereferences _qualityManager, so they work only between Begin and End.
        /// </summary>
        public override void Begin()
        {
            _qualityManager = new QualityManager();
            _qualityManager.Init();
        }

        public override void End()
        {
            _qualityManager = null;
            this._holder.SafeRelease();
        }

        public void UpdateFromServer()
        {
            // Returns early when SafeCheck on the held request is true, so only one request is
            // started.
            if (_holder.SafeCheck()) return;

            var request = _qualityManager.GetRequestParams();
            // The holder is kept so End can release it; the callback releases it before handing
            // the response to the manager.
            _holder = RestApiClient.SettingsResource.GetQualitySettingsFromServer(request, response =>
            {
                _holder.SafeRelease();
                _qualityManager.UpdateSource(response);
            });
        }

        public ClientProps GetClientProps()
        {
            return _qualityManager.Data.ClientProps;
        }

        public T GetQualityProperties<T>() where T : QualityProperties, new()
        {
            return _qualityManager.GetQualityProperties<T>();
        }

        public T GetSerializableQuality<T>() where T: SerializableQuality
        {
            // Returns the first setting that is a T, or null when there is none.
            return _qualityManager.Data.Settings.Find(setting => setting is T) as T;
        }

        public List<SerializableQuality> GetSettings()
        {
            return _qualityManager.Data.Settings;
        }

        public MasterQuality GetCurrentMasterQuality()
        {
            return _qualityManager.CurrentMasterQuality;
        }

        public float GetMinFps()
        {
            return _qualityManager.Data.MinFps;
        }

        public float GetMaxFps()
        {
            return _qualityManager.Data.MaxFps;
        }

        public float GetQualitySwitchCooldown()
        {
            return _qualityManager.Data.QualitySwitchCooldown;
        }
    
        public QualityManager GetQM()
        {
            return _qualityManager;
        }
    }
}
