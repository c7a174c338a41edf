/*
 * Damage sync for a single piece of equipment. Before the base start runs, it sets targetId to the
 * equipment's slot index plus 2 (slot 0 gives 2), or to a predefined value when no equipment is
 * found, so sync requests carry that id. In server-calculated matches it then stores a parameter
 * dictionary on the equipment under key 0, holding the controller's max HP and whether animated
 * equipment manages shields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.Actor;
using Game.Common;
using Game.Equipment;

namespace Game.ActorNetwork
{
  public class NetEquipmentDamage : NetDamage
  {
    private const byte shieldParamsKey = 0;
    [SerializeField]
    private MonoBehaviour _equipmentComponent;

    public override void OnActorStart()
    {
      IEquipment equipment = this._equipmentComponent as IEquipment ?? this.gameObject.FindIface<IEquipment>();
      this.targetId = equipment != null ? equipment.slotIndex + 2 : PredefinedTargetID.EquipWithoutSlot;
      base.OnActorStart();
      if (equipment == null || !this._damageCalculatedOnServer)
        return;
      bool isManagingShields = false;
      AnimatedEquipment animatedEquipment = this.gameObject.FindIface<AnimatedEquipment>();
      if ((UnityEngine.Object) animatedEquipment != (UnityEngine.Object) null)
        isManagingShields = animatedEquipment.IsManagingShields;
      Dictionary<byte, object> dictionary = new Dictionary<byte, object>()
      {
        {
          (byte) 1,
          this.damageController.maxHP
        },
        {
          (byte) 2,
          0
        },
        {
          (byte) 3,
          0
        },
        {
          (byte) 4,
          true
        },
        {
          (byte) 5,
          isManagingShields
        },
        {
          (byte) 6,
          false
        }
      };
      equipment.SetCustomProperty(shieldParamsKey, dictionary);
    }
  }
}
