/*
 * Switches which group of equipment slots may shoot and rotate, with timed steps between. Each
 * group lists slot indices, and only one group index is active at a time. Every change goes
 * through the ShootingSlotCollectionManager. On actor activation the initial group is applied at
 * once. SwapTo runs a coroutine that first disables shooting everywhere, then rotation, then
 * enables rotation and finally shooting for the target group, waiting a configured delay before
 * each later step.
 */
using System.Collections;
using UnityEngine;
using System;

using Game.Weapon;
using Game.Actor;
using Game.Abilities.Components.Tools.SlotCollectionManagers;

namespace Game.Abilities.Components.Swap
{
    public class SwappedGroupsController : BehaviourActorComponent
    {
        [Serializable]
        private class Group
        {
            /// <summary>
            /// Indices into the slot collection; the manager ignores indices outside its range.
            /// </summary>
            public int[] SlotIndeces;
        }

        [SerializeField]
        private ShootingSlotCollectionManager _shootingSlotCollectionManager;

        [SerializeField]
        private Group[] _groups;

        [SerializeField]
        private int _initialActiveGroup;

        /// <summary>
        /// Built once in Awake from the delay fields and reused by every swap, so changing a delay
        /// afterwards has no effect on them.
        /// </summary>
        private WaitForSeconds _rotatingOffDelayInstruction;
        private WaitForSeconds _rotatingOnDelayInstruction;
        private WaitForSeconds _shootingOnDelayInstruction;

        [SerializeField]
        private float _rotatingOffDelay;

        [SerializeField]
        private float _rotatingOnDelay;

        [SerializeField]
        private float _shootingOnDelay;

        private Coroutine _swapCoroutine;

        public override void OnActorActivate()
        {
            // Both states are applied at once, with none of the swap delays.
            SetShootingGroup(_initialActiveGroup);
            SetRotatingGroup(_initialActiveGroup);
        }

        private void Awake()
        {
            _rotatingOffDelayInstruction = new WaitForSeconds(_rotatingOffDelay);
            _rotatingOnDelayInstruction = new WaitForSeconds(_rotatingOnDelay);
            _shootingOnDelayInstruction = new WaitForSeconds(_shootingOnDelay);

            // The actor is found among parents here rather than assigned.
            actor = GetComponentInParent<IActor>();
        }

        public void SwapTo(int targetGroupIndex)
        {
            // A new swap cancels one in progress; the new sequence starts by disabling shooting
            // again, so slots never stay half-switched towards the old target.
            if (_swapCoroutine != null)
                StopCoroutine(_swapCoroutine);

            _swapCoroutine = StartCoroutine(SwapProcess(targetGroupIndex));
        }

        private void SetShootingGroup(int shootingGroupIndex)
        {
            // Any index that matches no group, such as -1, turns shooting off for every slot. A
            // slot listed in several groups ends with the state of the last group that lists it.
            for (int i = 0; i < _groups.Length; i++)
            {
                var group = _groups[i].SlotIndeces;
                var state = i == shootingGroupIndex;

                foreach (var slot in group)
                {
                    _shootingSlotCollectionManager.SetShooting(slot, state);

                    // Slots that lose shooting also lose aiming.
                    if (state == false)
                        _shootingSlotCollectionManager.SetAiming(slot, false);
                }
            }
        }

        private void SetRotatingGroup(int rotatingGroupIndex)
        {
            for (int i = 0; i < _groups.Length; i++)
            {
                var group = _groups[i].SlotIndeces;
                var state = i == rotatingGroupIndex;

                foreach (var slot in group)
                {
                    _shootingSlotCollectionManager.SetRotating(slot, state);

                    // Slots that gain rotation regain aiming; disabling rotation leaves aiming as
                    // it was.
                    if (state)
                        _shootingSlotCollectionManager.SetAiming(slot, true);
                }
            }
        }

        private IEnumerator SwapProcess(int targetGroupIndex)
        {
            // Order: shooting off, wait, rotation off, wait, target rotation on, wait, target
            // shooting on. With delays 0.2, 0.3 and 0.1, the target can shoot 0.6 s after the
            // call.
            SetShootingGroup(-1);

            yield return _rotatingOffDelayInstruction;
            SetRotatingGroup(-1);

            yield return _rotatingOnDelayInstruction;
            SetRotatingGroup(targetGroupIndex);

            yield return _shootingOnDelayInstruction;
            SetShootingGroup(targetGroupIndex);

            // Cleared at the end so SwapTo does not stop a finished coroutine.
            _swapCoroutine = null;
        }
    }
}
