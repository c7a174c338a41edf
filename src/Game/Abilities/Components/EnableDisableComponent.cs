/*
 * Toggles lists of behaviours and game objects together. Activate sets them to the opposite of
 * _disableOnActivate, and Deactivate sets them to _disableOnActivate itself. Stop behaves like
 * Deactivate, and null entries are skipped.
 */
using UnityEngine;

namespace Game.Abilities.Components
{
    public class EnableDisableComponent : AbilityComponent
    {
        [SerializeField]
        [Tooltip("Invert base logic. If true all components would be disabled on activate.")]
        private bool _disableOnActivate;
        [SerializeField] private MonoBehaviour[] _monoBehaviours;
        [SerializeField] private GameObject[] _gameObjects;

        public override void Activate()
        {
            // With _disableOnActivate false, activation enables everything; with it true,
            // activation disables everything.
            bool state = !_disableOnActivate;
            for (int i = 0; i < _monoBehaviours.Length; i++)
            {
                if (_monoBehaviours[i] != null)
                {
                    _monoBehaviours[i].enabled = state;
                }
            }

            for (int i = 0; i < _gameObjects.Length; i++)
            {
                if (_gameObjects[i] != null)
                {
                    _gameObjects[i].SetActive(state);
                }
            }
        }

        public override void Deactivate()
        {
            // Always the opposite of Activate's state, so an Activate/Deactivate pair returns
            // objects to the deactivated setting.
            bool state = _disableOnActivate;
            for (int i = 0; i < _monoBehaviours.Length; i++)
            {
                if (_monoBehaviours[i] != null)
                {
                    _monoBehaviours[i].enabled = state;
                }
            }

            for (int i = 0; i < _gameObjects.Length; i++)
            {
                if (_gameObjects[i] != null)
                {
                    _gameObjects[i].SetActive(state);
                }
            }
        }

        public override void Stop()
        {
            Deactivate();
        }
    }
}
