/*
 * Creates equipment objects and mounts them into an actor's equipment slots, either directly or
 * through asynchronous resource loading tied to a MechResourceHolder. When
 * ResourcesService.OnlySyncOperations is set, each async entry point waits for unloading to
 * finish, builds everything at once and reports on the next frame. Otherwise each item loads its
 * configurator by type id, then its object, or falls back to loading the equipment directly by
 * full id. Completion counters decide when to report that all loads are done. Mounting destroys
 * the object a slot held before.
 */
using System.Collections.Generic;
using BattleMechs.Client.Game;
using BattleMechs.Client.Message;
using Game.Actor;
using Game.Common;
using Game.Equipment;
using Game.Resource;
using Scripts.Utils;
using UnityEngine;
using EquipmentBalanceService = Game.Core.Balance.ServerBalanceService;

namespace Game.Core
{
	public class EquipmentFactory
	{
		/// <summary>
		/// Uses list positions as slot indices, so equipments[2] becomes key 2; null entries are
		/// kept and later skipped by EquipMechActor.
		/// </summary>
		public static List<SlotsKeyValuePair> GetEquipment(MechViewMessage mechViewMessage)
		{
			var result = new List<SlotsKeyValuePair>();
			if (mechViewMessage.equipments != null)
			{
				for (int i = 0; i < mechViewMessage.equipments.Count; i++)
				{
					result.Add(new SlotsKeyValuePair
					{
						key = i,
						value = mechViewMessage.equipments[i]
					});
				}
			}
			return result;
		}

		public static void MountEquipment(IEquipmentSlot slot, IEquipment equip)
		{
			// Mount hands back the item it replaced; its GameObject is destroyed so the old item
			// does not stay in the scene.
			var prevEquipment = slot.Mount(equip);
			if (prevEquipment != null && prevEquipment.root != null)
			{
				prevEquipment.root.gameObject.SafeDestroy();
			}
		}

		public static void EquipMechActor(IActor actor, MechMessage mech)
		{
			EquipMechActor(actor, mech.slots);
		}

		/// <summary>
		/// Skips null entries, indices outside the collection and entries without a typeId, and
		/// builds each item at once from its full id made of type, level and rank.
		/// </summary>
		public static void EquipMechActor(IActor actor, List<SlotsKeyValuePair> slots)
		{
			IEquipmentSlotCollection slotCollection = actor.FindIface<IEquipmentSlotCollection>();
			if (slotCollection == null || slots == null)
			{
				return;
			}
			for (var i = 0; i < slots.Count; i++)
			{
				if (slots[i] == null)
				{
					continue;
				}
				var slotIdx = slots[i].key;
				if (slotIdx < 0 || slotIdx >= slotCollection.count || slots[i].value == null ||
				    string.IsNullOrEmpty(slots[i].value.typeId))
				{
					continue;
				}
        MakeAndMountEquip(
					slotCollection[slotIdx],
					AbstractFullInfo.FullClassId(slots[i].value.typeId, slots[i].value.level, slots[i].value.rank));
			}
		}

		/// <summary>
		/// Unlike the other overload, this one does not check the item id itself; MakeAndMountEquip
		/// ignores an empty full id.
		/// </summary>
		public static void EquipMechActor(IActor actor, List<PresetMechEquip> slots)
		{
			IEquipmentSlotCollection slotCollection = actor.FindIface<IEquipmentSlotCollection>();
			if (slotCollection == null || slots == null)
			{
				return;
			}
			for (var i = 0; i < slots.Count; i++)
			{
				var slotIdx = slots[i].SlotNumber;
				if (slotIdx < 0 || slotIdx >= slotCollection.count)
				{
					continue;
				}
				MakeAndMountEquip(
					slotCollection[slotIdx],
					AbstractFullInfo.FullClassId(slots[i].ItemId, slots[i].Level, slots[i].Rank));
			}
		}

		public static IEquipment MakeEquipment(string id)
		{
			return ResourceUtils.MakeEquipment(id);
		}

		/// <summary>
		/// In the sync branch the item is built right away and the holder is told, but the callback
		/// waits until the next frame. In the async branch, OnEquipLoaded is called even if the
		/// holder is no longer valid, while onEquipLoaded runs only while SafeCheck passes. Both
		/// loads are registered as child holders of mechHolder.
		/// </summary>
		public static void MakeEquipmentAsync(string complexId, MechResourceHolder mechHolder,
		                                      System.Action<IEquipment> onEquipLoaded)
		{
			if (ApplicationContext.ResourcesService.OnlySyncOperations)
			{
				ApplicationContext.ResourcesService.WaitForUnload(() =>
				{
					IEquipment eq = ResourceUtils.MakeEquipment(complexId);
					mechHolder.OnEquipLoaded(eq);
					ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
					{
						if (mechHolder.SafeCheck())
						{
							onEquipLoaded.Invoke(eq);
						}
					});
				});
			}
			else
			{
				string typeId;
				int level;
				int rank;
				// The configurator is looked up by type id alone and is then given the full id
				// through UpdateId.
				EquipmentBalanceService.ParseComplexId(complexId, out typeId, out level, out rank);
				ResourceHolder configHolder = ResourceProvider<EquipmentConfigurator>.instance.MakeAsync(
					typeId,(rh, config) =>
					{
						mechHolder.OnEquipConfigLoaded(config);
						if (config != null)
						{
							config.UpdateId(complexId);
							// If the holder is invalid at this point, nothing is instantiated and
							// onEquipLoaded never runs for this item, so callers counting
							// completions never count it.
							if (mechHolder.SafeCheck())
							{
								ResourceUtils.MakeAsync(config, mechHolder, (GameObject go) =>
								{
									IEquipment eq = go.FindIface<IEquipment>();
									mechHolder.OnEquipLoaded(eq);
									if (mechHolder.SafeCheck())
									{
										onEquipLoaded.Invoke(eq);
									}
								}, mechHolder.ResourcesHolderGameObject);
							}
						}
						else
						{
							if (mechHolder.SafeCheck())
							{
								// With no configurator, the equipment is requested directly under
								// its full id.
								ResourceHolder equipHolder = ResourceProvider<IEquipment>.instance.MakeAsync(complexId,
								                                                                   (h, equip) =>
								                                                                   {
									                                                                   mechHolder.
										                                                                   OnEquipLoaded
										                                                                   (equip);
									                                                                   if (
										                                                                   mechHolder.
											                                                                   SafeCheck
											                                                                   ())
									                                                                   {
										                                                                   onEquipLoaded
											                                                                   .Invoke
											                                                                   (equip);
									                                                                   }
								                                                                   },
								                                                                   mechHolder.
									                                                                   ResourcesHolderGameObject);
								mechHolder.AddChildHolder(equipHolder);
							}
						}
					}, mechHolder.ResourcesHolderGameObject);
				mechHolder.AddChildHolder(configHolder);
			}
		}

		/// <summary>
		/// The sync branch reuses the immediate EquipMechActor and reports OnAllFinished on the
		/// next frame. The async branch queues one load per valid slot and calls OnAllFinished once
		/// every queued load has come back.
		/// </summary>
		public static void EquipMechActorAsync(IActor actor,
		                                       MechResourceHolder mechHolder,
		                                       List<PresetMechEquip> slots)
		{
			if (ApplicationContext.ResourcesService.OnlySyncOperations)
			{
				ApplicationContext.ResourcesService.WaitForUnload(() =>
				{
					EquipMechActor(actor, slots);
					ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
					{
						if (mechHolder.SafeCheck())
						{
							mechHolder.OnAllFinished();
						}
					});
				});
			}
			else
			{
				IEquipmentSlotCollection slotCollection = actor.FindIface<IEquipmentSlotCollection>();
				if (slotCollection == null || slots == null)
				{
					return;
				}

				List<IEquipment> equipList = new List<IEquipment>();
				// Loads can complete during the loop itself, so completion is only reported after
				// allQueued is set. If there are three loads and two finish in the loop, the third
				// triggers OnAllFinished; if all three finish in the loop, the check after the
				// loop does.
				int queued = 0;
				bool allQueued = false;
				System.Action<IEquipment> onEquipLoaded = (IEquipment eq) =>
				{
					equipList.Add(eq);
					// Completion compares against the number of loads queued, once the loop has
					// queued them all.
					if (allQueued && equipList.Count == queued)
					{
						mechHolder.OnAllFinished();
					}
				};

				for (var i = 0; i < slots.Count; i++)
				{
					var slotIdx = slots[i].SlotNumber;
					if (slotIdx < 0 || slotIdx >= slotCollection.count)
					{
						continue;
					}

					string complexId = AbstractFullInfo.FullClassId(slots[i].ItemId, slots[i].Level, slots[i].Rank);
					if (string.IsNullOrEmpty(complexId))
					{
						continue;
					}

					queued++;
					MakeEquipmentAsync(complexId, mechHolder, equip =>
					{
						// The item is mounted before it is counted, so OnAllFinished only runs
						// after every counted item is in its slot.
						MountEquipment(slotCollection[slotIdx], equip);
						onEquipLoaded(equip);
					});
				}
				allQueued = true;
				// Also covers the case where nothing was queued: 0 equals 0, so OnAllFinished runs
				// at once.
				if (equipList.Count == queued)
				{
					mechHolder.OnAllFinished();
				}
			}
		}

		/// <summary>
		/// Loads every id and passes the results in the same order as _ids; in the sync branch all
		/// items are built in one pass after unloading.
		/// </summary>
		public static void MakeEquipmentsAsync(MechResourceHolder mechHolder,
		                                       List<string> _ids,
		                                       System.Action<List<IEquipment>> onFinished)
		{
			// Filled with one null per id so that each result can be written to its own index
			// whichever load finishes first.
			var loadedEquipment = new List<IEquipment>(new IEquipment[_ids.Count]);
			if (ApplicationContext.ResourcesService.OnlySyncOperations)
			{
				ApplicationContext.ResourcesService.WaitForUnload(() =>
				{
					for (int i = 0; i < _ids.Count; i++)
					{
						loadedEquipment[i] = ResourceUtils.MakeEquipment(_ids[i]);
					}
					ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
					{
						if (mechHolder.SafeCheck())
						{
							onFinished(loadedEquipment);
						}
					});
				});
			}
			else
			{
				int finishedCount = 0;
				System.Action<IEquipment, int> onLoaded = (equipment, pos) =>
				{
					loadedEquipment[pos] = equipment;
					finishedCount++;
					// Completion counts finished loads, so a load that yields null still counts.
					if (finishedCount == _ids.Count)
					{
						onFinished.SafeInvoke(loadedEquipment);
					}
				};

				for (int i = 0; i < _ids.Count; i++)
				{
					string itemType = _ids[i];
					// Copied so each callback keeps its own position rather than the loop's final
					// value.
					int index = i;
					MakeEquipmentAsync(itemType, mechHolder, equip =>
					{
						onLoaded(equip, index);
					});
				}
				// With no ids, onLoaded never runs, so the empty list is reported on the next
				// frame if the holder is still valid.
				if (_ids.Count == 0)
				{
					ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
					{
						if (mechHolder.SafeCheck())
						{
							onFinished.SafeInvoke(loadedEquipment);
						}
					});
				}
			}
		}

		public static void EquipMechActorAsync(IActor actor, List<SlotsKeyValuePair> slots,
		                                       MechResourceHolder mechHolder,
	                                       System.Action<List<IEquipment>> onEquipped)
		{
			// When the actor has no slot collection, the overload below does nothing and
			// onEquipped is not called.
			IEquipmentSlotCollection slotCollection = actor.FindIface<IEquipmentSlotCollection>();
			EquipMechActorAsync(actor, slotCollection, mechHolder, slots, onEquipped);
		}

	  public static void EquipMechActorAsync(IActor actor, IEquipmentSlotCollection slotCollection,
	                                         MechResourceHolder mechHolder, List<SlotsKeyValuePair> slots,
	                                         System.Action<List<IEquipment>> onEquipped)
	  {
		  if (slotCollection != null)
		  {
			  // itemTypes and itemSlots are filled together, so the same index gives an item's
			  // type and its target slot.
			  List<string> itemTypes = new List<string>();
			  List<int> itemSlots = new List<int>();
			  // If the holder is already released, nothing is queued and no callback follows.
			  if (mechHolder.SafeCheck())
			  {
				  for (int i = 0; i < slots.Count; i++)
				  {
					  int idx = slots[i].key;
					  if (idx >= 0 && idx < slotCollection.count)
					  {
						  string equipId = ResourceUtils.GetItemType(slots[i].value);
						  if (!string.IsNullOrEmpty(equipId))
						  {
							  itemTypes.Add(equipId);
							  itemSlots.Add(idx);
						  }
					  }
				  }
			  }
			  MakeEquipmentsAsync(mechHolder, itemTypes, (List<IEquipment> equipInstancesList) =>
			  {
				  for (var i = 0; i < itemSlots.Count; i++)
				  {
					  var idx = itemSlots[i];
					  if (idx >= 0 && idx < slotCollection.count)
					  {
						  // Results are in the order the ids were queued, and itemSlots holds the
						  // slot for each of them.
						  MountEquipment(slotCollection[idx], equipInstancesList[i]);
					  }
				  }
				  onEquipped.SafeInvoke(equipInstancesList);
			  });
		  }
	  }

	  /// <summary>
	  /// An empty id is ignored and the slot keeps its current item.
	  /// </summary>
	  private static void MakeAndMountEquip(IEquipmentSlot slot, string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return;
			}
			MountEquipment(slot, ResourceUtils.MakeEquipment(id));
		}
	}
}
