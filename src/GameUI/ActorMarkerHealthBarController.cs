/*
 * Decides whether the health bar under an actor marker shows, by handing the marked actor's damage
 * controller, or null, to the health bar controller. The decision combines the game setting, the
 * marker's state and type, and whether the local player is a healer, and any change in those runs
 * a full recheck. Awake subscribes to all of them, reads the current setting and runs the first
 * check.
 */
using System;
using Game;
using Game.Actor;
using Game.Common;
using Game.Core;
using Game.Damage;
using Game.Mail;
using Game.UI;
using Game.Utils;
using UnityEngine;
using UnityEngine.Assertions;

namespace GameUI
{
    public class ActorMarkerHealthBarController : MonoBehaviour,
        IMailSubscriber<GameSettingUpdated<ActorMarkerHealthBarSettings>>
    {

        [SerializeField] ActorMarker _actorMarker;
        [SerializeField] HealthBarController _healthBarController;

        /// <summary>
        /// Marker states in which the bar may show; any state not listed hides it.
        /// </summary>
        [SerializeField] ActorMarker.MarkerState[] _watchedStates;

        /// <summary>
        /// Bit mask over MarkerTypes; the bar shows only for a type whose bit is set.
        /// </summary>
        [SerializeField, BitMask(typeof(MarkerTypes))] MarkerTypes _watchedTypes;

        ActorMarkerHealthBarSettings.ShowSettings _showSetting;
        IHealerInfo _healerInfo;

        public void MailReceived(GameSettingUpdated<ActorMarkerHealthBarSettings> message)
        {
            _showSetting = message.Settings.ShowSetting;

            OnMarkerStateChanged();
        }

        void Awake()
        {
            _actorMarker.StateChangedEvent += OnMarkerStateChanged;
            _actorMarker.MarkerTypeChanged += OnMarkerTypeChanged;

            PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;

            MailMessenger.Subscribe(this);
            _showSetting = ApplicationContext.GameSettingsManager.ActorMarkerHealthBarSettings.ShowSetting;

            OnPlayerActorChanged(PlayerActor.instance);
            OnMarkerStateChanged();
        }

        void OnDestroy()
        {
            if (_actorMarker != null)
            {
                _actorMarker.StateChangedEvent -= OnMarkerStateChanged;
                _actorMarker.MarkerTypeChanged -= OnMarkerTypeChanged;
            }

            if (_healerInfo != null)
            {
                _healerInfo.HealerChanged -= OnHealerChanged;
            }
            PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;

            MailMessenger.Unsubscribe(this);
        }

        void OnPlayerActorChanged(IActor player)
        {
            if (_healerInfo != null)
            {
                _healerInfo.HealerChanged -= OnHealerChanged;
            }

            // Moves the healer subscription to the new player, so the OnHealer setting follows
            // that player's healer status.
            _healerInfo = player.FindIface<IHealerInfo>();

            if (_healerInfo != null)
            {
                _healerInfo.HealerChanged += OnHealerChanged;
            }

            OnMarkerStateChanged();
        }

        void OnHealerChanged(bool healing)
        {
            OnMarkerStateChanged();
        }

        void OnMarkerTypeChanged(MarkerTypes markerType)
        {
            OnMarkerStateChanged();
        }

        void OnMarkerStateChanged()
        {
            bool shouldShow = ShouldShow();
            // The damage controller is looked up only when showing, so the null passed otherwise
            // clears the bar.
            IDamageController dmgController = shouldShow ? _actorMarker.actor.FindIface<IDamageController>() : null;

            _healthBarController.SetDamageController(dmgController);
        }

        private bool ShouldShow()
        {
            return IsAllowed()
                && Array.IndexOf(_watchedStates, _actorMarker.State) >= 0
                && (_watchedTypes & _actorMarker.MarkerType) != 0;
        }

        private bool IsAllowed()
        {
            switch (_showSetting)
            {
                case ActorMarkerHealthBarSettings.ShowSettings.On: return true;
                // OnHealer shows bars only while the local player has healer info and is a healer;
                // any other setting value hides them.
                case ActorMarkerHealthBarSettings.ShowSettings.OnHealer: return _healerInfo != null && _healerInfo.IsHealer;
                default: return false;
            }
        }
    }
}
