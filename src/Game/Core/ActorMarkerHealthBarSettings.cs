/*
 * Keeps a three-way choice for health bars on actor markers in PlayerPrefs, reading it at
 * construction and writing it and notifying listeners whenever it changes.
 */
using UnityEngine;

namespace Game.Core
{
    public class ActorMarkerHealthBarSettings : GameSettings
    {
        #region Constants

        private const string ShowSettingKey = "ActorMarkerHealthBarShow";

        public enum ShowSettings
        {
            OnHealer = 0,
            Off = 1,
            On = 2,
        }

        #endregion

        #region Private fields

        private ShowSettings _showSetting;
        
        #endregion

        public ActorMarkerHealthBarSettings()
        {
            // A missing key reads as 0, so a fresh install starts at OnHealer; no onUpdated
            // handler is attached yet while the constructor runs.
            ShowSetting = (ShowSettings) PlayerPrefs.GetInt(ShowSettingKey);
        }

        public ShowSettings ShowSetting
        {
            get { return _showSetting; }
            set
            {
                if (_showSetting == value)
                    return;

                _showSetting = value;
                PlayerPrefs.SetInt(ShowSettingKey, (int)_showSetting);
                OnUpdated();
            }
        }

        public override void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
