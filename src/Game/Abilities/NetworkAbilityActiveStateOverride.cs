/*
 * Lets a prefab list which state indices count as active when an ability's state is sent over the
 * network.
 */
using UnityEngine;
using System;

namespace Game.Abilities
{
    public class NetworkAbilityActiveStateOverride : MonoBehaviour
    {
        [SerializeField]
        int[] _activeStates = new int[] { };

        public bool IsStateActive(int stateIndex)
        {
            return Array.Exists(_activeStates, s => s == stateIndex);
        }
    }
}
