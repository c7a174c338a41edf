/*
 * Base for components that react to equipment changes in the actor's slot collection. Awake finds
 * the actor among parents, OnActorStart finds the slot collection and subscribes, and OnDestroy
 * unsubscribes. Subclasses handle changes in OnEquipmentChanged and can call ForceUpdate to replay
 * every slot.
 */
namespace Game.Abilities.Components.Tools.SlotCollectionManagers
{
    using UnityEngine;

    using Actor;
    using Common;
    using Equipment;

    public abstract class SlotCollectionManager : BehaviourActorComponent
    {
        protected IEquipmentSlotCollection _slotCollection;

        public override void OnActorStart()
        {
            _slotCollection = Iface.FindIface<IEquipmentSlotCollection>(actor);
            // Subscribed here, so subclasses must call base.OnActorStart before relying on
            // _slotCollection.
            _slotCollection.EquipmentChangedEvent += OnEquipmentChanged;
        }

        protected abstract void OnEquipmentChanged(CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot);

        protected override void OnDestroy()
        {
            if (_slotCollection != null)
                _slotCollection.EquipmentChangedEvent -= OnEquipmentChanged;

            _slotCollection = null;
        }

        /// <summary>
        /// Feeds each slot through the handler with null change info, as if its equipment had just
        /// changed.
        /// </summary>
        protected void ForceUpdate()
        {
            for (int i = 0; i < _slotCollection.count; i++)
                OnEquipmentChanged(null, _slotCollection[i]);
        }

        private void Awake()
        {
            actor = GetComponentInParent<IActor>();
        }
    }
}
