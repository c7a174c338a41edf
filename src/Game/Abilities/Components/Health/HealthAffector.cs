/*
 * Holds damage settings taken from a shooting weapon in one equipment slot and applies them to
 * damage controllers chosen by a TargetSelector. Init finds the actor's slot collection,
 * subscribes to its equipment change event and loads the slot's current contents. Each change to
 * that slot refreshes the damage causer, damage value, maximum range and layer mask. Affect writes
 * the damage and shot time into one shared DamageInfo, stamps the target with the process id and
 * applies the hit.
 */
using Game.Common;
using Game.Damage;
using Game.Equipment;
using Game.Weapon;
using UnityEngine;
using Game.Actor;

namespace Game.Abilities.Components.Health
{
    public class HealthAffector : MonoBehaviour
    {
        [SerializeField] private int _damageSlotIndex;

        private float _damage;
        private IEquipmentSlotCollection _actorSlotCollection;
        /// <summary>
        /// A single instance reused for every hit; each Affect call overwrites its damage and shot
        /// time.
        /// </summary>
        private readonly DamageInfo _damageInfo = new DamageInfo();
        private IActor _actor;

        /// <summary>
        /// Read by SphereTargetSelector as the overlap radius; it keeps its default until a weapon
        /// is found.
        /// </summary>
        public float MaxRange { get; private set; }
        public int LayerMask { get; private set; }

        public void Init(IActor actor)
        {
            _actor = actor;
            AttachToEquipment();
        }

        public void Affect(IDamageController target, int damageProcessId, int serverShotTime)
        {
            _damageInfo.serverShotTime = serverShotTime;
            _damageInfo.damage = _damage;
            // The process id is set on the target before AffectHp, and SphereTargetSelector passes
            // one id for every target in a pulse.
            target.damageProcessId = damageProcessId;
            target.AffectHp(_damageInfo);
        }

        void OnDestroy()
        {
            DetachFromEquipment();
        }

        #region Equipment

        void AttachToEquipment()
        {
            _actorSlotCollection = Iface.FindIface<IEquipmentSlotCollection>(_actor);

            _actorSlotCollection.EquipmentChangedEvent += OnEquipmentChangedEvent;
            // When the index is out of range, the initial load is skipped and the settings stay
            // unset until a change event arrives.
            if (_damageSlotIndex < _actorSlotCollection.count)
            {
                OnEquipmentChangedEvent(null, _actorSlotCollection[_damageSlotIndex]);
            }
        }

        void DetachFromEquipment()
        {
            if (_actorSlotCollection != null)
            {
                _actorSlotCollection.EquipmentChangedEvent -= OnEquipmentChangedEvent;
                _actorSlotCollection = null;
            }
            _damageInfo.causer = null;
        }

        void OnEquipmentChangedEvent(CollectionChangeInfo<IEquipment> eq, IEquipmentSlot slot)
        {
            if (slot.slotIndex != _damageSlotIndex)
            {
                return;
            }

            IEquipment equipment = slot.equipment;

            // The causer is cleared first, so a slot with no shooting weapon leaves no causer
            // behind.
            _damageInfo.causer = null;
            if (equipment == null)
                return;

            ReadOnlyArray<object> components = equipment.components;
            // The first component that implements IShootingWeapon supplies every value; the rest
            // are ignored.
            for (int i = 0; i < components.count; i++)
            {
                var weapon = components[i] as IShootingWeapon;
                if (weapon != null)
                {
                    _damageInfo.causer = weapon;
                    _damage = weapon.Damage;
                    MaxRange = weapon.maxRange;
                    LayerMask = (int)weapon.DamageLayerMask;
                    break;
                }
            }
        }

        #endregion
    }
}
