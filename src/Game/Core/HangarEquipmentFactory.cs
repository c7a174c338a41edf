/*
 * Mounts equipment into a mech's slots from server slot lists. The synchronous path builds each
 * item at once and mounts it, preferring the hangar equipment resource and falling back to
 * EquipmentFactory. The asynchronous path first filters the slots into parallel id and slot lists.
 * It then loads every item through the hangar equipment provider under the mech's
 * HangarMechResourceHolder, mounts them only after every load has reported back, and hands the
 * list to the caller. Mounting destroys the root game object of whatever the slot held before.
 */
namespace Game.Core
{
	using System.Collections.Generic;
	using Balance;
	using Common;
	using Equipment;
	using BattleMechs.Client.Message;
	using Game.Resource;
	using Scripts.Utils;
	using UnityEngine;

	public static class HangarEquipmentFactory
	{
		/// <summary>
		/// Slots whose key falls outside 0..count-1 are skipped, so with 4 slots a key of 4 or -1
		/// mounts nothing; null entries and entries with no type id are skipped too.
		/// </summary>
		public static void EquipMechActor(IResource actor, List<SlotsKeyValuePair> slots)
		{
			var actorSlots = actor.FindIface<IEquipmentSlotCollection>();

			if (actorSlots == null || slots == null)
			{
				return;
			}

			for (var i = 0; i < slots.Count; i++)
			{
				var slot = slots[i];

				if (slot == null)
				{
					continue;
				}

				var slotId = slot.key;
				if (slotId < 0 || slotId >= actorSlots.count)
				{
					continue;
				}

				var weaponMessage = slot.value;

				if (weaponMessage == null || string.IsNullOrEmpty(weaponMessage.typeId))
				{
					continue;
				}

				// The type id, level and rank are joined into a complex id, which
				// MakeAndMountEquip splits again to look the hangar resource up by name.
				MakeAndMountEquip(actorSlots[slotId],
					AbstractFullInfo.FullClassId(weaponMessage.typeId, weaponMessage.level, weaponMessage.rank));
			}
		}

		public static void EquipMechActorAsync(IResource mechResource, List<SlotsKeyValuePair> slots,
			HangarMechResourceHolder hangarMechHolder, System.Action<List<IEquipment>> onEquipped)
		{
			var slotCollection = mechResource.FindIface<IEquipmentSlotCollection>();

			EquipMechActorAsync(slotCollection, hangarMechHolder, slots, onEquipped);
		}
		
		private static void MakeAndMountEquip(IEquipmentSlot slot, string complexId)
		{
			if (string.IsNullOrEmpty(complexId))
			{
				return;
			}

			string equipmentName;
			int rank;
			int level;
			ServerBalanceService.ParseComplexId(complexId, out equipmentName, out rank, out level);

			// The hangar resource is found by the parsed name alone; when there is none, the full
			// complex id goes to EquipmentFactory instead.
			var equip = ResourceProvider<IHangarEquipment>.instance.Make(equipmentName);
			if (equip == null)
			{
				MountEquipment(slot, EquipmentFactory.MakeEquipment(complexId));
				return;
			}

			MountEquipment(slot, equip);
		}

		private static void MountEquipment(IEquipmentSlot slot, IEquipment equip)
		{
			// Mount returns the equipment the slot held before; its root game object is destroyed
			// so the replaced item does not stay in the scene.
			var previous = slot.Mount(equip);

			if (previous != null && previous.root != null)
			{
				previous.root.gameObject.SafeDestroy();
			}
		}
		
		private static void EquipMechActorAsync(IEquipmentSlotCollection slotCollection, HangarMechResourceHolder hangarMechHolder, IList<SlotsKeyValuePair> slots, System.Action<List<IEquipment>> onEquipped)
		{	
			if (slotCollection == null)
			{
				return;
			}
			
			// complexIds holds only the slots that passed the range and empty-id checks, so it can
			// be shorter than slots; slotIds keeps the matching slot for each collected id.
			var complexIds = new List<string>();
			var slotIds = new List<int>();
			
			// When the holder fails SafeCheck no ids are collected, and no callback follows,
			// because MakeEquipmentsAsync reports an empty result only for a holder that passes
			// SafeCheck.
			if (hangarMechHolder.SafeCheck())
			{
				for (var i = 0; i < slots.Count; i++)
				{
					var slotId = slots[i].key;
					if (slotId < 0 || slotId >= slotCollection.count)
					{
						continue;
					}
					
					var equipment = slots[i].value;
					var complexId = ResourceUtils.GetItemType(equipment);
					
					if (!string.IsNullOrEmpty(complexId))
					{
						complexIds.Add(complexId);
						slotIds.Add(slotId);
					}
				}
			}
			
			MakeEquipmentsAsync(hangarMechHolder, complexIds, equipInstancesList =>
			{
				for (var i = 0; i < slotIds.Count && i < equipInstancesList.Count; i++)
				{
					var slotId = slotIds[i];
					
					// slotIds and equipInstancesList were both built from the filtered ids, so
					// index i refers to the same item in each.
					MountEquipment(slotCollection[slotId], equipInstancesList[i]);
				}

				onEquipped.SafeInvoke(equipInstancesList);
			});
		}
		
		private static void MakeEquipmentsAsync(HangarMechResourceHolder mechHolder,
			IList<string> ids, System.Action<List<IEquipment>> onFinished)
		{
			// The list is pre-filled with nulls so each load can write its own index in whatever
			// order the loads finish; on an empty list the indexer would throw.
			var loadedEquipment = new List<IEquipment>(new IEquipment[ids.Count]);
			var loadedCount = 0;
			System.Action<IEquipment, int> onLoaded = (equipment, pos) =>
			{
				loadedEquipment[pos] = equipment;

				// Completion is detected by counting finished loads, including items that load
				// as null.
				loadedCount++;
				
				// With 3 ids, onFinished fires on the third callback whichever item arrives last,
				// and the list still follows the order of ids.
				if (loadedCount == ids.Count)
				{
					onFinished.SafeInvoke(loadedEquipment);
				}
			};
			
			for (var i = 0; i < ids.Count; i++)
			{
				var id = ids[i];
				// A per-iteration copy is needed because the for variable is shared by all
				// iterations, and each callback must store into its own position.
				var index = i;
				MakeEquipmentAsync(id, mechHolder, equip => { onLoaded.Invoke(equip, index); });
			}

			// With no ids nothing loads, so the empty list is reported at once.
			if (ids.Count == 0 && mechHolder.SafeCheck())
			{
				onFinished.SafeInvoke(loadedEquipment);
			}
		}

		private static void MakeEquipmentAsync(string complexId, HangarMechResourceHolder hangarMechHolder, System.Action<IEquipment> onEquipLoaded)
		{
			string equipmentName;
			int rank;
			int level;
			ServerBalanceService.ParseComplexId(complexId, out equipmentName, out rank, out level);

			// A holder that fails SafeCheck starts no load, so this item's callback never comes
			// and MakeEquipmentsAsync does not finish.
			if (!hangarMechHolder.SafeCheck())
			{
				return;
			}
			
			ResourceHolder equipHolder = ResourceProvider<IHangarEquipment>.instance.MakeAsync(equipmentName, 
			(holder, equip) =>
			{
				// The holder is told about the item even when it no longer passes SafeCheck; only
				// the caller's callback is skipped then.
				hangarMechHolder.OnEquipLoaded(equip);
				if (hangarMechHolder.SafeCheck())
				{
					onEquipLoaded(equip);
				}
			}, hangarMechHolder.ResourcesHolderGameObject);
			
			// The load's own holder is attached to the mech holder as a child.
			hangarMechHolder.AddChildHolder(equipHolder);
		}
	}
}
