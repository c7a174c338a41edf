/*
 * Spawns battle mechs as Mech actors, either at once through ResourceUtils.MakeMech or
 * asynchronously through a MechResourceHolder that the caller gets back immediately. The
 * asynchronous route loads a MechConfigurator by base name, gives it the full complex id and
 * builds the mech from it. It then reports the mech through OnMechLoaded and loads equipment
 * through EquipmentFactory. When the resources service allows only synchronous operations, the
 * async entry points wait for unloading, do the work synchronously and report completion on the
 * next frame. Most callbacks into the caller are guarded by a SafeCheck on the holder.
 */
using System.Collections.Generic;
using Game;
using Game.Core;
using Game.Core.Balance;
using Game.Common;
using BattleMechs.Client.Game;
using BattleMechs.Client.Message;
using Game.Actor;
using Game.Resource;
using Scripts.Utils;
using Game.Equipment;
using UnityEngine;

public static class MechFactory
{
	/// <summary>
	/// The skin id is assigned as given, unlike the MechMessage and PresetMech paths, which build
	/// it with FullSkinId.
	/// </summary>
	public static IActor SpawnMech(MechFullInfo mechInfo, List<SlotsKeyValuePair> slots)
	{
		var mechActor = ResourceUtils.MakeMech(mechInfo.FullTypeId);
		var mech = mechActor.FindIface<Mech>();
		mech.SkinId = mechInfo.SkinId;

		EquipmentFactory.EquipMechActor(mechActor, slots);

		return mechActor;
	}

	public static IActor SpawnMech(string id, List<SlotsKeyValuePair> slots)
	{
		var mechActor = ResourceUtils.MakeMech(id);

		EquipmentFactory.EquipMechActor(mechActor, slots);

		return mechActor;
	}

	public static IActor SpawnMech(string id)
	{
		var mechActor = ResourceUtils.MakeMech(id);

		return mechActor;
	}

	public static IActor SpawnMech(MechMessage mech)
	{
		if (mech == null)
		{
			return null;
		}

		var mechActor = SpawnMech(mech.id, mech.itemId, mech.level, mech.rank, mech.skin);
		EquipmentFactory.EquipMechActor(mechActor, mech);

		return mechActor;
	}

	public static IActor SpawnMech(PresetMech mech)
	{
		if (mech == null)
		{
			return null;
		}

		var mechActor = SpawnMech(mech.Id, mech.ItemId, mech.Level, mech.Rank, mech.SkinId);
		EquipmentFactory.EquipMechActor(mechActor, mech.Equip);
		return mechActor;
	}

	public static IActor SpawnMech(string id, string itemId, int level, int rank, string skinId)
	{
		// Item id, level and rank are joined into one complex id for MakeMech, while the separate
		// id argument becomes the mech's inventoryId.
		var complexId = AbstractFullInfo.FullClassId(itemId, level, rank);

		var mechActor = ResourceUtils.MakeMech(complexId);
		var mech = mechActor.FindIface<Mech>();
		// A created actor without a Mech component yields null.
		if (mech == null)
		{
			return null;
		}

		mech.inventoryId = id;
		mech.SkinId = AbstractFullInfo.FullSkinId(itemId, skinId);
		return mech;
	}

	public static void LoadMechConfiguratorAsync(MechResourceHolder mechHolder, string id,
		System.Action<Configurator> onFinished)
	{
		// In sync-only mode the configurator is made synchronously after pending unloads, and
		// onFinished is deferred to the next frame and skipped if the holder fails SafeCheck by
		// then.
		if (ApplicationContext.ResourcesService.OnlySyncOperations)
		{
			ApplicationContext.ResourcesService.WaitForUnload(() =>
			{
				var conf = ResourceProvider<MechConfigurator>.instance.Make(id);
				mechHolder.OnConfiguratorLoaded(conf);

				ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
				{
					{
						if (mechHolder.SafeCheck())
						{
							onFinished(conf);
						}
					}
				});
			});
			return;
		}

		ResourceHolder responseHolder = ResourceProvider<MechConfigurator>.instance.MakeAsync(id,
			(holder, configuratorResource) =>
			{
				// The holder records the configurator before the SafeCheck, so it receives the
				// loaded resource even when the caller is not called back.
				mechHolder.OnConfiguratorLoaded(configuratorResource);
				if (mechHolder.SafeCheck())
				{
					onFinished(configuratorResource);
				}
			}, mechHolder.ResourcesHolderGameObject);

		// The returned load holder becomes a child of the mech holder.
		mechHolder.AddChildHolder(responseHolder);
	}

	public static MechResourceHolder SpawnMechAsync(string id, System.Action<Mech> onSpawned)
	{
		var resourceHolder = new MechResourceHolder(id);

		if (ApplicationContext.ResourcesService.OnlySyncOperations)
		{
			ApplicationContext.ResourcesService.WaitForUnload(() =>
			{
				// In sync-only mode the plain SpawnMech(id) builds the mech, and OnAllFinished and
				// onSpawned run one frame later, with the Mech found through the actor's root.
				var mechActor = SpawnMech(id);
				resourceHolder.OnMechLoaded(mechActor);

				ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
				{
					if (resourceHolder.SafeCheck())
					{
						resourceHolder.OnAllFinished();
						onSpawned(mechActor.root.FindIface<Mech>());
					}
				});
			});

			return resourceHolder;
		}

		SpawnMechAsync(id, resourceHolder, mech =>
		{
			if (resourceHolder.SafeCheck())
			{
				resourceHolder.OnAllFinished();
				onSpawned(mech);
			}
		});

		return resourceHolder;
	}

	/// <summary>
	///  Спавнит меха не в фигурах но в полной комплектации
	/// </summary>
	/// <param name="complexId">complextId видов 'mechBaseId.level.rank', например 'colossus.1.2'</param> 
	private static void SpawnMechAsync(string complexId, MechResourceHolder holder, System.Action<Mech> onSpawned)
	{
		string name;
		int rank;
		int level;
		ServerBalanceService.ParseComplexId(complexId, out name, out rank, out level);

		LoadMechConfiguratorAsync(holder, name, config =>
		{
			// The configurator was loaded by base name only, so the full complex id is applied
			// before the mech is built from it.
			config.UpdateId(complexId);

			ResourceUtils.MakeAsync(config, holder, (configured) =>
			{
				var mech = configured.FindIface<Mech>();
				// OnMechLoaded runs whether or not the holder still passes SafeCheck; only
				// onSpawned is guarded.
				holder.OnMechLoaded(mech);
				if (holder.SafeCheck())
				{
					onSpawned.SafeInvoke(mech);
				}
			}, holder.ResourcesHolderGameObject);
		});
	}

	public static MechResourceHolder SpawnMechAsync(PresetMech mech)
	{
		if (mech == null)
		{
			return null;
		}

		var mechFullComplexId = AbstractFullInfo.FullClassId(mech.ItemId, mech.Level, mech.Rank);
		var hangarMechResourceHolder = new MechResourceHolder(mechFullComplexId);
		// The inventory id and skin are set once the mech exists, and then the preset's equipment
		// loads onto it under the same holder.
		SpawnMechAsync(mechFullComplexId, hangarMechResourceHolder, mechActor =>
		{
			mechActor.inventoryId = mech.Id;
			mechActor.SkinId = AbstractFullInfo.FullSkinId(mech.ItemId, mech.SkinId);

			EquipmentFactory.EquipMechActorAsync(mechActor, hangarMechResourceHolder, mech.Equip);
		});
		return hangarMechResourceHolder;
	}

	public static MechResourceHolder SpawnMechAsync(MechMessage mech)
	{
		var complexId = AbstractFullInfo.FullClassId(mech.itemId, mech.level, mech.rank);
		// This goes through the three-argument overload with a null skin; the OnLoaded handler
		// then sets the inventory id and the FullSkinId form of the skin.
		var hangarMechResourceHolder = SpawnMechAsync(complexId, null, mech.slots);
		hangarMechResourceHolder.OnLoaded += (actor) =>
		{
			var mechActor = actor.FindIface<Mech>();
			mechActor.inventoryId = mech.id;
			mechActor.SkinId = AbstractFullInfo.FullSkinId(mech.itemId, mech.skin);
		};

		return hangarMechResourceHolder;
	}

	public static MechResourceHolder SpawnMechAsync(string mechTypeId, string skinId, List<SlotsKeyValuePair> slots)
	{
		var resourceHolder = new MechResourceHolder(mechTypeId);
		
		if (ApplicationContext.ResourcesService.OnlySyncOperations)
		{
			ApplicationContext.ResourcesService.WaitForUnload(() =>
			{
				// This uses the slot-equipping SpawnMech overload, so equipment is mounted
				// synchronously before the holder is told about the mech.
				var mechActor = SpawnMech(mechTypeId, slots);
				var mech = mechActor.FindIface<Mech>();
				mech.SkinId = skinId;
				resourceHolder.OnMechLoaded(mechActor);

				ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
				{
					if (resourceHolder.SafeCheck())
					{
						resourceHolder.OnAllFinished();
					}
				});
			});

			return resourceHolder;
		}
		
		SpawnMechAsync(mechTypeId, resourceHolder, (mechActor) =>
		{
			// The holder is told about the mech before the SafeCheck, as in the configurator
			// callback.
			resourceHolder.OnMechLoaded(mechActor);

			if (resourceHolder.SafeCheck())
			{
				mechActor.SkinId = skinId;

				var slotCollection = mechActor.FindIface<IEquipmentSlotCollection>();
				if (slotCollection != null)
				{
					// The mech's game object is switched off before async equipping begins, and
					// OnAllFinished waits for the equipment callback.
					mechActor.gameObject.SetActive(false);
					EquipmentFactory.EquipMechActorAsync(mechActor, slots, resourceHolder,
						loadedEquipmentList =>
						{
							if (resourceHolder.SafeCheck())
							{
								resourceHolder.OnAllFinished();
							}
						});
				}
				else
				{
					// With no slot collection there is nothing to load, so the holder finishes at
					// once.
					resourceHolder.OnAllFinished();
				}
			}
		});

		return resourceHolder;
	}
}
