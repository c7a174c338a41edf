/*
 * Screen control for a configurable ability, built by the nested Factory, which loads a prefab
 * from Resources and initialises it. Init subscribes to the ability's state changes, registers the
 * control with AbilityController and adds a keyboard label. It then initialises the UI controller
 * mapped to each ability state and the continuous watchers, and applies the current state. On
 * every state change, only the controller mapped to the new state's id stays active. Clicks from
 * the state controllers end in the ability's OnAction.
 */
using GameUI.Gameplay.Abilities.ContinuousWatchers;
using GameUI.Gameplay.Abilities.States;
using Game.Abilities;
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using Game.Abilities.States;
using Scripts.Utils;

namespace GameUI.Gameplay.Abilities
{
    public class AbilityCustomizableController : MonoBehaviour
    {
        /// <summary>
        /// Key name passed to KeyboardLabelProvider together with _abilityKeyOffset.
        /// </summary>
        private const string AbilityKeyName = "Space";

        /// <summary>
        /// Mapping from state id to the UI controller shown while the ability is in that state.
        /// Lookup returns the first match.
        /// </summary>
        [SerializeField] private IdAbilityStateControllerPair[] _idAbilityStateControllerPairs;
        [SerializeField] private ContinuousWatchersController _continuousWatchersController;

        /// <summary>
        /// This stays null unless Init gets past all its checks. OnClick and OnDestroy rely on that
        /// null.
        /// </summary>
        private NetworkAbilityCustomizable _ability;
        /// <summary>
        /// The controller now shown, or null when the current state has no mapping.
        /// </summary>
        private AbilityUiStateController _currentStateController;

        /// <summary>
        /// Places the keyboard label 40 units below this control.
        /// </summary>
        private readonly Vector3 _abilityKeyOffset = new Vector3(0, -40, 0);


        public event Action<BaseEventData> OnDragEvent;


        public void OnClick()
        {
            if (_ability != null)
            {
                _ability.OnAction();
            }
        }


        public void OnDrag(BaseEventData data)
        {
            OnDragEvent.SafeInvoke(data);
        }

        /// <summary>
        /// Awake runs during Instantiate, before Init, so every state controller starts hidden.
        /// Afterwards only OnStateChanged turns one on.
        /// </summary>
        private void Awake()
        {
            SetAbilityControllersState(false);
        }

        private void OnDestroy()
        {
            if (_ability != null)
            {
                _ability.StateChanged -= OnStateChanged;
            }
        }

        /// <summary>
        /// If the pair array, the ability or its States is null, Init returns early. Nothing is
        /// then subscribed or registered, and clicks are ignored.
        /// </summary>
        private void Init(NetworkAbilityCustomizable ability)
        {
            if (_idAbilityStateControllerPairs == null)
            {
                return;
            }

            if (ability == null)
            {
                return;
            }

            var states = ability.States;
            if (states == null)
            {
                return;
            }

            _ability = ability;
            _ability.StateChanged += OnStateChanged;

            AbilityController.Instance.PlaceControl(_ability.AbilityIndex, this);
            KeyboardLabelProvider.CreateKeyboardLabel(AbilityKeyName, transform, _abilityKeyOffset);

            for (var i = 0; i < states.Length; i++)
            {
                var state = states[i];
                if (state == null)
                {
                    continue;
                }
                // States without a matching id get no UI controller. Null states are skipped.
                var stateController = _idAbilityStateControllerPairs.GetStateController(state.Id);
                if (stateController != null)
                {
                    // The controllers are inactive at this point, so their OnEnable runs only
                    // later, when OnStateChanged activates them.
                    stateController.Init(this, state);
                }
            }

            if (_continuousWatchersController != null)
            {
                _continuousWatchersController.Init(this, _ability);
            }

            // A null previous state stands for the first call. It shows the controller for the
            // state the ability is already in.
            OnStateChanged(null, _ability.CurrentState);
        }

        private void OnStateChanged(AbilityState prevState, AbilityState newState)
        {
            // The old controller is hidden first. If old and new are the same object, it is
            // switched off and on again, so its OnDisable and OnEnable run.
            if (_currentStateController != null)
            {
                _currentStateController.gameObject.SetActive(false);
            }

            // A null new state, or one without a mapping, leaves no controller visible.
            _currentStateController = newState == null ? null : _idAbilityStateControllerPairs.GetStateController(newState.Id);
            if (_currentStateController != null)
            {
                _currentStateController.gameObject.SetActive(true);
            }
        }

        private void SetAbilityControllersState(bool active)
        {
            if (_idAbilityStateControllerPairs == null)
            {
                return;
            }

            for (var i = 0; i < _idAbilityStateControllerPairs.Length; i++)
            {
                var idPair = _idAbilityStateControllerPairs[i];
                // Empty array slots and pairs without a controller are skipped.
                if (idPair == null || idPair.AbilityStateController == null)
                {
                    continue;
                }

                idPair.AbilityStateController.gameObject.SetActive(active);
            }
        }


        public static class Factory
        {
            private const string BasePath = "UI/Abilities/";


            /// <summary>
            /// Returns null when the ability is null or no prefab exists at "UI/Abilities/"
            /// followed by UIPrefabPath, so callers must check the result.
            /// </summary>
            public static AbilityCustomizableController Create(NetworkAbilityCustomizable ability)
            {
                if (ability == null)
                {
                    return null;
                }

                var path = string.Format("{0}{1}", BasePath, ability.UIPrefabPath);

                var prefab = Resources.Load<AbilityCustomizableController>(path);
                if (prefab == null)
                {
                    return null;
                }


                var instance = Instantiate(prefab);

                instance.Init(ability);

                return instance;
            }
        }
    }
}
