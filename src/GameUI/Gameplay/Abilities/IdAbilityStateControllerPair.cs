/*
 * Inspector entry pairing a state id with its UI controller. Both values are read-only at runtime.
 */
using GameUI.Gameplay.Abilities.States;
using System;
using UnityEngine;

namespace GameUI.Gameplay.Abilities
{
    [Serializable]
    public class IdAbilityStateControllerPair
    {
        /// <summary>
        /// Must equal the ability state's Id exactly for the lookup to find this controller.
        /// </summary>
        [SerializeField] private string _id;
        [SerializeField] private AbilityUiStateController _abilityStateController;

        public string Id
        {
            get
            {
                return _id;
            }
        }

        public AbilityUiStateController AbilityStateController
        {
            get
            {
                return _abilityStateController;
            }
        }
    }
}
