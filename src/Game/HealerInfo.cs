/*
 * Decides whether the actor counts as a healer: it does while at least one equipment slot holds
 * equipment with an IWeapon component whose damage type is Heal. On activation it subscribes to
 * equipment changes and checks every existing slot. It keeps the indexes of healing slots in a
 * list, and the flag is true while that list is non-empty. HealerChanged fires only when the flag
 * actually flips.
 */
using System.Collections.Generic;
using Game.Actor;
using Game.Actor.Components;
using Game.Common;
using Game.Equipment;
using Game.Weapon;
using Scripts.Utils;

namespace Game
{
	public class HealerInfo : ActorComponent, IHealerInfo
	{
		public bool IsHealer
		{
			get { return _isHealer; }
			private set
			{
				if (_isHealer == value)
				{
					return;
				}
				
				_isHealer = value;
				HealerChanged.SafeInvoke(_isHealer);
			}
		}
		
		public event System.Action<bool> HealerChanged;
		
		public override void OnActorActivate()
		{
			base.OnActorActivate();
			
			_equipmentSlotCollection = Iface.FindIface<IEquipmentSlotCollection>(actor);
			_equipmentSlotCollection.EquipmentChangedEvent += CheckForHealingWeapon;
			for (int i = 0; i < _equipmentSlotCollection.count; i++)
			{
				// A null change info is fine here, because the handler reads only the slot.
				CheckForHealingWeapon(null, _equipmentSlotCollection[i]);
			}
		}

		public override void OnActorDeactivate()
		{
			base.OnActorDeactivate();
			
			if (_equipmentSlotCollection != null)
			{
				_equipmentSlotCollection.EquipmentChangedEvent -= CheckForHealingWeapon;
				_equipmentSlotCollection = null;
			}
			
			_healingSlots.Clear();
			// This runs after the list is cleared and raises HealerChanged(false) only if the
			// actor was a healer.
			IsHealer = false;					
		}
		
		private void CheckForHealingWeapon(CollectionChangeInfo<IEquipment> changeInfo, IEquipmentSlot slot)
		{
			bool equipmentHealingAble = false;

			IEquipment equipment = slot.equipment;	
			if(equipment != null)
			{				
				ReadOnlyArray<object> components = equipment.components;
				for (int i = 0; i < components.count; i++)
				{
					IWeapon weapon = components[i] as IWeapon;
					if (weapon != null && weapon.WeaponDamageType == WeaponDamageType.Heal)
					{
						equipmentHealingAble = true;
						break;
					}
				}
			}

			if (equipmentHealingAble)
			{
				// The Contains check keeps each index listed once, so one Remove call clears it.
				if (!_healingSlots.Contains(slot.slotIndex))
				{
					_healingSlots.Add(slot.slotIndex);
				}
			}
			else
			{
				_healingSlots.Remove(slot.slotIndex);
			}

			IsHealer = _healingSlots.Count > 0;
		}
		
		private bool _isHealer;

		private IEquipmentSlotCollection _equipmentSlotCollection;
		private readonly List<int> _healingSlots = new List<int>();
	}
}
