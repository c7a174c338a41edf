/*
 * Builds one instance of every settings type in CONFIG at Begin, hooks its onUpdated to a static
 * handler that posts a typed GameSettingUpdated mail message, and serves the instances by type.
 * End unhooks the handlers, saves each instance and empties the map. As a result, GetSettings
 * returns null before Begin, after End and for types absent from CONFIG.
 */
using System;
using System.Collections.Generic;

namespace Game.Core
{
    using Game.Mail;

    public class GameSettingsManager : Service
    {
        #region Constants

        /// <summary>
        /// Each settings type needs one entry here with its handler and a public parameterless
        /// constructor for Activator.CreateInstance; listing a type twice makes Dictionary.Add
        /// throw in Begin.
        /// </summary>
        private static readonly KeyValuePair<Type, Action<GameSettings>>[] CONFIG = new[]
        {
            new KeyValuePair<Type, Action<GameSettings>>(typeof(DisplaySensitivitySettings), OnDisplaySensitivitySettingsUpdated),
            new KeyValuePair<Type, Action<GameSettings>>(typeof(ActorMarkerHealthBarSettings), OnActorMarkerHealthBarSettingsUpdated),
        };

        #endregion

        #region Public members

        public DisplaySensitivitySettings DisplaySensitivitySettings { get { return GetSettings<DisplaySensitivitySettings>(); } }
        public ActorMarkerHealthBarSettings ActorMarkerHealthBarSettings { get { return GetSettings<ActorMarkerHealthBarSettings>(); } }
        public bool Launched { get { return _launched; } private set { _launched = value; } }

        public T GetSettings<T>()
            where T : GameSettings
        {
            // A null lookup result passes through the cast as null.
            return (T)(object)GetSettings(typeof(T));
        }

        #endregion

        #region Private fields

        private bool _launched = false;

        private Dictionary<Type, GameSettings> _settings = new Dictionary<Type, GameSettings>();

        #endregion

        #region Setup

        public override void Begin()
        {
            for (var i = 0; i < CONFIG.Length; i++)
            {
                var type = CONFIG[i].Key;
                var handler = CONFIG[i].Value;

                var settings = (GameSettings)Activator.CreateInstance(type);
                settings.onUpdated += handler;

                // Calling Begin again before End throws here, since the type is already a key.
                _settings.Add(type, settings);
            }

            Launched = true;
        }

        public override void End()
        {
            for (var i = 0; i < CONFIG.Length; i++)
            {
                var type = CONFIG[i].Key;
                var handler = CONFIG[i].Value;

                // End without a prior Begin throws KeyNotFoundException from this indexer.
                var settings = _settings[type];
                settings.onUpdated -= handler;
                settings.Save();
            }

            _settings.Clear();

            Launched = false;
        }

        #endregion

        #region Private members

        private GameSettings GetSettings(Type type)
        {
            GameSettings result;
            _settings.TryGetValue(type, out result);
            return result;
        }

        /// <summary>
        /// Static so the static CONFIG array can reference it; the cast assumes the entry's type
        /// matches.
        /// </summary>
        private static void OnDisplaySensitivitySettingsUpdated(GameSettings settings)
        {
            MailMessenger.AddMessageToInbox(new GameSettingUpdated<DisplaySensitivitySettings>((DisplaySensitivitySettings)settings));
        }

        private static void OnActorMarkerHealthBarSettingsUpdated(GameSettings settings)
        {
            MailMessenger.AddMessageToInbox(new GameSettingUpdated<ActorMarkerHealthBarSettings>((ActorMarkerHealthBarSettings)settings));
        }

        #endregion
    }
}
