/*
 * Forwards ability activation to the AnimatedEquipment in chosen equipment slots, passing the last
 * network lag so their clips can catch up. Init sizes a reference array parallel to the slot index
 * list, subscribes to the actor's equipment change event and fills each entry from the slot's
 * current contents. Later equipment changes refresh the entries whose slot index matches.
 * OnDestroy unsubscribes and clears the references. Activate and Deactivate only touch entries
 * that are non-null at the time of the call.
 */
using UnityEngine;
using Game.Equipment;
using Game.Common;
using Game.Abilities;

namespace Game.Abilities.Components
{
    public class AnimatedEquipmentComponent : AbilityComponent
    {
        /// <summary>
        /// The slot indices to watch; entry i of _equipment holds the AnimatedEquipment found for
        /// _equipmentSlotIndex[i].
        /// </summary>
        [SerializeField] private int[] _equipmentSlotIndex;
        private AnimatedEquipment[] _equipment;
        private IEquipmentSlotCollection _actorSlotCollection;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            // Must be allocated before AttachToEquipment, which writes into it by position.
            _equipment = new AnimatedEquipment[_equipmentSlotIndex.Length];
            AttachToEquipment();
        }

        protected void OnDestroy()
        {
            DeattachFromEquipment();
        }

        public override void Activate()
        {
            SetAnimEquipState(true);
        }

        public override void Deactivate()
        {
            SetAnimEquipState(false);
        }

        #region Equipment

        void AttachToEquipment()
        {
            _actorSlotCollection = Iface.FindIface<IEquipmentSlotCollection>(_ability.actor);

            // Subscribes before the initial fill, so later changes are also picked up.
            _actorSlotCollection.EquipmentChangedEvent += OnEquipmentChangedEvent;

            for (int i = 0; i < _equipmentSlotIndex.Length; i++)
            {
                // An index at or beyond the collection's count is logged and its entry left null,
                // so that slot is never animated.
                if (_equipmentSlotIndex[i] >= _actorSlotCollection.count)
                {
                    Debug.LogErrorFormat("[NET_ABILITY] OutOfBounds _weaponSlotIndex={0}.", _equipmentSlotIndex[i]);
                    _equipment[i] = null;
                    continue;
                }

                // Reuses the change handler with no change info to load what each slot currently
                // holds.
                OnEquipmentChangedEvent(null, _actorSlotCollection[_equipmentSlotIndex[i]]);
            }
        }

        void DeattachFromEquipment()
        {
            if (_actorSlotCollection != null)
            {
                _actorSlotCollection.EquipmentChangedEvent -= OnEquipmentChangedEvent;
                _actorSlotCollection = null;
            }

            if (_equipment != null)
            {
                for (int i = 0; i < _equipmentSlotIndex.Length; i++)
                {
                    _equipment[i] = null;
                }
            }
        }

        void OnEquipmentChangedEvent(CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot)
        {
            for (int i = 0; i < _equipmentSlotIndex.Length; i++)
            {
                // Several entries may name the same slot; each matching entry is updated.
                if (slot.slotIndex != _equipmentSlotIndex[i])
                {
                    continue;
                }

                IEquipment equipment = slot.equipment;

                // The entry is replaced only when the slot holds equipment.
                if (equipment != null)
                {
                    _equipment[i] = Iface.FindIface<AnimatedEquipment>(equipment);
                }
            }
        }

        #endregion

        private void SetAnimEquipState(bool active)
        {
            if (_equipment != null)
            {
                for (int i = 0; i < _equipmentSlotIndex.Length; i++)
                {
                    if (_equipment[i] != null)
                    {
                        // The lag from the ability makes AnimatedEquipment speed up its clip to
                        // make up for the delay.
                        _equipment[i].SetActive(active, _ability.GetLastNetworkLagDelta());
                    }
                }
            }
        }
    }
}
