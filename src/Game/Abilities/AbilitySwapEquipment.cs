/*
 * Network ability that switches between two groups of equipment slots: while it is active, _group1
 * is locked and _group2 works, and while it is inactive the reverse holds. Equipment is bound to
 * group entries by slot index when the actor starts and whenever a slot's equipment changes. Each
 * state change runs AnimationCoroutine. It stops shooting on the outgoing group, waits, stops that
 * group's rotation and reloads it, and plays the swap animations. After waiting for the longest
 * clip it lets the incoming group rotate and, after a second wait, shoot.
 */
using System;
using System.Collections;
using Game.Equipment;
using Game.UI;
using UnityEngine;

namespace Game.Abilities
{
    public class AbilitySwapEquipment : Game.Abilities.NetworkAbility
    {
        [Serializable]
        public class SwapAnimationInfo
        {
            public Animation animation;
            public string activateClipName;
            public string deactivateClipName;

            /// <summary>
            /// Returns the played clip's length in seconds, or 0 when the name is empty or the
            /// Animation has no such clip, so a missing clip adds no wait.
            /// </summary>
            public float Play(bool activate)
            {
                string nameToPlay = activate ? activateClipName : deactivateClipName;
                if (!string.IsNullOrEmpty(nameToPlay) && animation.GetClip(nameToPlay) != null)
                {
                    animation.Play(nameToPlay);

                    return animation.GetClip(nameToPlay).length;
                }
                else
                {
                    return 0f;
                }
            }
        }

        [Serializable]
        public class SwapEquipmentInfo
        {
            public int slotIndex;
            [NonSerialized]
            public Game.Equipment.IEquipment equipment;
            [NonSerialized]
            public Game.Weapon.Turret turret;

            /// <summary>
            /// Last applied shooting state; Attach sets it to true so that a following
            /// SetShootingEnabled(false) really locks.
            /// </summary>
            private bool _enabled;

            /// <summary>
            /// The turret is only assigned when the equipment is a MonoBehaviour, searched among
            /// its GameObject's children.
            /// </summary>
            public void Attach(Game.Equipment.IEquipmentSlot slot)
            {
                _enabled = true;
                equipment = slot.equipment;
                if (equipment != null)
                {
                    var mono = equipment as MonoBehaviour;
                    if (mono != null)
                        turret = mono.gameObject.GetComponentInChildren<Game.Weapon.Turret>();
                }
            }

            public void SetShootingEnabled(bool enabled)
            {
                if (equipment != null)
                {
                    // With equipment present, a call matching the last state returns before the
                    // turret is touched.
                    if (_enabled == enabled)
                        return;

                    _enabled = enabled;

                    var comps = equipment.components;
                    for (int j = 0; j < comps.count; ++j)
                    {
                        var shootingWeapon = comps[j] as Game.Weapon.IShootingWeapon;
                        if (shootingWeapon != null)
                        {
                            if (_enabled)
                                shootingWeapon.UnlockShooting();
                            else
                                shootingWeapon.LockShooting();
                        }
                    }
                }

                if (turret != null)
                    turret.SetAimTargetEnabled(enabled);
            }

            public void ForceReload()
            {
                if (equipment != null)
                {
                    var comps = equipment.components;
                    for (int j = 0; j < comps.count; ++j)
                    {
                        var shootingWeapon = comps[j] as Game.Weapon.IShootingWeapon;
                        if (shootingWeapon != null)
                        {
                            // Only idle weapons below capacity reload, so a full or already
                            // reloading weapon is left alone.
                            if (!shootingWeapon.isReloading && shootingWeapon.ammo < shootingWeapon.ammoCapacity)
                                shootingWeapon.Reload();
                        }
                    }
                }
            }

            public void SetRotatingEnabled(bool enabled)
            {
                if (turret != null)
                    turret.SetRotationEnabled(enabled);
            }

            public static void SetShootingEnabled(SwapEquipmentInfo[] group, bool enabled)
            {
                for (int i = 0; i < group.Length; ++i)
                    group[i].SetShootingEnabled(enabled);
            }

            public static void SetRotatingEnabled(SwapEquipmentInfo[] group, bool enabled)
            {
                for (int i = 0; i < group.Length; ++i)
                    group[i].SetRotatingEnabled(enabled);
            }

            public static void ForceReload(SwapEquipmentInfo[] group)
            {
                for (int i = 0; i < group.Length; ++i)
                    group[i].ForceReload();
            }
        }

        /// <summary>
        /// Read once in Awake into cached WaitForSeconds objects, so changing them afterwards has
        /// no effect.
        /// </summary>
        public float _beforeActivateDelay = 0f;
        public float _afterDeactivateDelay = 0f;

        private YieldInstruction _activateYield;
        private YieldInstruction _deactivateYield;
        private Coroutine _swapCoroutine;
    
        [SerializeField]
        private SwapAnimationInfo[] _animatedElements;
        /// <summary>
        /// Slots locked while the ability is active and enabled while it is inactive.
        /// </summary>
        [SerializeField]
        private SwapEquipmentInfo[] _group1;

        /// <summary>
        /// Slots locked while the ability is inactive and enabled while it is active.
        /// </summary>
        [SerializeField]
        private SwapEquipmentInfo[] _group2;

        protected override void Awake()
        {
            base.Awake();

            _activateYield = new WaitForSeconds(_beforeActivateDelay);
            _deactivateYield = new WaitForSeconds(_afterDeactivateDelay);
        }

        protected override void OnDestroy()
        {
            // Ends any swap coroutine in progress before the base teardown.
            StopAllCoroutines();
            base.OnDestroy();
        }

        public override void OnActorStart()
        {
            base.OnActorStart();

            AttachEquipmentGroup();

            // Initial state: the group not used in the current state is locked and held still,
            // without animation.
            if (active)
            {
                SwapEquipmentInfo.SetShootingEnabled(_group1, false);
                SwapEquipmentInfo.SetRotatingEnabled(_group1, false);
            }
            else
            {
                SwapEquipmentInfo.SetShootingEnabled(_group2, false);
                SwapEquipmentInfo.SetRotatingEnabled(_group2, false);
            }
        }

        void AttachEquipmentGroup()
        {
            // Each slot goes through the change handler with no change info, so startup binding
            // uses the same path as later changes.
            var slotCollection = actor.FindIface<IEquipmentSlotCollection>();
            for (int i = 0; i < slotCollection.count; ++i)
            {
                OnEquipmentChangedEvent(null, slotCollection[i]);
            }
        }

        /// <summary>
        /// A slot index may appear in both groups; every matching entry is reattached and locked
        /// again if its group is the one off in the current state.
        /// </summary>
        protected override void OnEquipmentChangedEvent(Game.Common.CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot)
        {
            base.OnEquipmentChangedEvent(eq, slot);

            for (int i = 0; i < _group1.Length; ++i)
            {
                if (_group1[i].slotIndex == slot.slotIndex)
                {
                    _group1[i].Attach(slot);
                    if (active)
                    {
                        _group1[i].SetShootingEnabled(false);
                        _group1[i].SetRotatingEnabled(false);
                    }
                }
            }

            for (int i = 0; i < _group2.Length; ++i)
            {
                if (_group2[i].slotIndex == slot.slotIndex)
                {
                    _group2[i].Attach(slot);
                    if (!active)
                    {
                        _group2[i].SetShootingEnabled(false);
                        _group2[i].SetRotatingEnabled(false);
                    }
                }
            }
        }

        protected override void UpdateState()
        {
            base.UpdateState();

            // Each state change stops the previous swap coroutine and starts a new one.
            if (_swapCoroutine != null)
                StopCoroutine(_swapCoroutine);
            _swapCoroutine = StartCoroutine(AnimationCoroutine(active));
        }

        IEnumerator AnimationCoroutine(bool activeState)
        {
            if (activeState)
                SwapEquipmentInfo.SetShootingEnabled(_group1, false);
            else
                SwapEquipmentInfo.SetShootingEnabled(_group2, false);

            // _beforeActivateDelay is used here for both directions.
            yield return _activateYield;

            if (activeState)
            {
                SwapEquipmentInfo.SetRotatingEnabled(_group1, false);
                SwapEquipmentInfo.ForceReload(_group1);
            }
            else
            {
                SwapEquipmentInfo.SetRotatingEnabled(_group2, false);
                SwapEquipmentInfo.ForceReload(_group2);
            }

            // Example: clips of 0.8 s and 1.2 s give a 1.2 s wait; with no playable clip the wait
            // is 0.
            float maxClipLenght = 0f;

            for (int i = 0; i < _animatedElements.Length; ++i)
            {
                if (_animatedElements[i] != null)
                {
                    float clipLenght = _animatedElements[i].Play(activeState);
                    maxClipLenght = Mathf.Max(maxClipLenght, clipLenght);
                }
            }

            // Built anew on each run because the length depends on which clips played.
            yield return new WaitForSeconds(maxClipLenght);

            if (activeState)
                SwapEquipmentInfo.SetRotatingEnabled(_group2, true);
            else
                SwapEquipmentInfo.SetRotatingEnabled(_group1, true);

            // _afterDeactivateDelay likewise applies to both directions.
            yield return _deactivateYield;

            if (activeState)
                SwapEquipmentInfo.SetShootingEnabled(_group2, true);
            else
                SwapEquipmentInfo.SetShootingEnabled(_group1, true);
        }
    }
}
