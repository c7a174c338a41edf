/*
 * Replaces a piece of equipment with a destroyed version when its damage controller reports
 * destruction. OnDestruct starts a coroutine that waits until the end of the frame and then calls
 * DestructEquipment for the equipment's actor and slot. That static method emits an effect, mounts
 * an instance of the destroyed prefab in the slot, destroys the object of the equipment it
 * replaced and offsets the new instance.
 */
using Game.Actor;
using Game.Common;
using Game.Damage;
using Game.Equipment;
using Game.ParticleEffects;
using Game.Weapon;
using System;
using System.Collections;
using UnityEngine;

namespace Game.ActorTools
{
    [AddComponentMenu("Game/Equipment/Equipment Destruction")]
    public class EquipmentDestruction : MonoBehaviour
    {
        [SerializeField]
        private DamageController _damageControllerComponent;
        [SerializeField]
        private MechEquipment _equipmentComponent;
        [SerializeField]
        private ParticleHitEffectConfig _destructionEffectConfig;
        [SerializeField]
        private MonoBehaviour _destructedEquipmentPrefab;
        [SerializeField]
        private Vector3 _shift;

        private void OnEnable()
        {
            var damageController = _damageControllerComponent as IDamageController;
            if (damageController != null)
                damageController.DestructedEvent += OnDestruct;            
        }

        private void OnDisable()
        {
            if (_damageControllerComponent != null)
            {
                var damageController = _damageControllerComponent as IDamageController;
                if (damageController != null)
                    damageController.DestructedEvent -= OnDestruct;
            }
        }

        public static void DestructEquipment(IActor actor, int slotIndex, ParticleHitEffectConfig destructionEffectConfig, MonoBehaviour destructedEquipmentPrefab, Vector3 shift)
        {
            if (actor.actorState == ActorState.Active)
            {
                var equipmentSlotCollection = Iface.FindIface<IEquipmentSlotCollection>(actor);
                if (equipmentSlotCollection != null && slotIndex < equipmentSlotCollection.count)
                {
                    var slot = equipmentSlotCollection[slotIndex];
                    // Empty slots and equipment with an empty id are left alone.
                    if (slot.equipment == null || string.IsNullOrEmpty(slot.equipment.id)) return;
                    
                    if (destructionEffectConfig != null)
                    {
                        destructionEffectConfig.Require();
                        Vector3 position = slot.mountPosition;
                        IAimTarget aimTarget = actor as IAimTarget;
                        // The effect direction points outward from the actor's aim point to the
                        // mount; when the actor isn't an aim target, its position is used instead.
                        Vector3 direction = position - (aimTarget != null ? aimTarget.aimPoint : actor.position);
                        direction.Normalize();
                        destructionEffectConfig.Emit(ref position, ref direction);
                    }

                    // Without a prefab, Mount receives null.
                    var destructed = destructedEquipmentPrefab != null
                        ? UnityEngine.Object.Instantiate(destructedEquipmentPrefab).gameObject
                        : null;
                    var destructedEquipment = destructed != null ? destructed.GetComponent<Equipment.Equipment>() : null;
                    var undestructedEquipment = slot.Mount(destructedEquipment);
                    // The object Mount returns is treated as the replaced equipment, and its root
                    // object is destroyed.
                    if (undestructedEquipment != null)
                    {
                        Transform undestructedEquipmentTransform = undestructedEquipment.root;
                        if (undestructedEquipmentTransform != null)
                            UnityEngine.Object.Destroy(undestructedEquipmentTransform.gameObject);
                    }
                    if (destructed != null)
                        destructed.transform.localPosition = destructed.transform.localPosition + shift;
                }
            }
        }

        private IEnumerator DelayedDestructionCoroutine()
        {
            // The equipment's actor and slot are read only after the wait. Nothing happens if by
            // then the equipment has no actor or a negative slot index.
            yield return new WaitForEndOfFrame();

            if (_equipmentComponent != null)
            {
                var equipment = _equipmentComponent as IEquipment;
                var actor = equipment.actor;
                if (actor != null)
                {
                    int slotIndex = equipment.slotIndex;
                    if (0 <= slotIndex)
                        DestructEquipment(actor, slotIndex, _destructionEffectConfig, _destructedEquipmentPrefab, _shift);
                }
            }
        }

        private void OnDestruct(IDamageController damageController, DamageInfo damageInfo)
        {
            // Destruction is skipped when the damage info names this same controller as its
            // causer; with no damage info it proceeds.
            if (damageInfo == null || damageInfo.causer != damageController)
                StartCoroutine(DelayedDestructionCoroutine());
        }
    }
}
