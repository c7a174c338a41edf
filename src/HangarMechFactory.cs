/*
 * Creates hangar mech resources from a type id, a MechFullInfo or a MechMessage, and equips their
 * slots through HangarEquipmentFactory. The synchronous path tries the hangar mech provider by
 * base name and falls back to MechFactory. The asynchronous path returns a
 * HangarMechResourceHolder at once. The loaded mech is then reported through OnMechLoaded, skinned
 * and equipped, and OnAllFinished follows the equipment callback while the holder still passes
 * SafeCheck.
 */
using System.Collections.Generic;
using Game.Core;
using Game.Core.Balance;
using Game.Common;
using BattleMechs.Client.Message;
using Game.Actor;
using Game.Resource;
using Scripts.Utils;
using Game.Equipment;

public static class HangarMechFactory
{
	public static IResource SpawnMech(string mechType)
	{
		var mechActor = Make(mechType);
		return mechActor;
	}

	public static IResource SpawnMech(MechFullInfo mechInfo, List<SlotsKeyValuePair> slots)
	{
		var mechFullTypeId = mechInfo.FullTypeId;

		var mechActor = SpawnMech(mechFullTypeId, slots);
		if (mechActor == null)
		{
			return null;
		}
		var skinnable = mechActor.FindIface<ISkinnable>();
		// FindIface may return null here; as on the async path, SkinId is set only when it is found.
		if (skinnable != null)
		{
			skinnable.SkinId = mechInfo.SkinId;
		}

		return mechActor;
	}

	public static IResource SpawnMech(MechMessage mech)
	{
		if (mech == null)
		{
			return null;
		}
		
		var mechActor = SpawnMech(mech.id, mech.itemId, mech.level, mech.rank, mech.skin);
		HangarEquipmentFactory.EquipMechActor(mechActor, mech.slots);

		return mechActor;
	}

	public static HangarMechResourceHolder SpawnMechAsync(MechMessage mechMessage)
	{
		var complexId = AbstractFullInfo.FullClassId(mechMessage.itemId, mechMessage.level, mechMessage.rank);
		// The skin is passed as null here; the OnLoaded handler sets the skin id in its FullSkinId
		// form instead.
		var hangarMechHolder = SpawnMechAsync(complexId, null, mechMessage.slots);

		hangarMechHolder.OnLoaded += resourceWithRoot =>
		{
			var skinnable = resourceWithRoot.FindIface<ISkinnable>();

			if (skinnable != null)
			{
				skinnable.SkinId = AbstractFullInfo.FullSkinId(mechMessage.itemId, mechMessage.skin);
			}

		};
		return hangarMechHolder;
	}

	public static HangarMechResourceHolder SpawnMechAsync(string complexMechId, string skinId,
		List<SlotsKeyValuePair> slots)
	{
		var hangarMechResourceHolder = new HangarMechResourceHolder(complexMechId);

		string name;
		int rank;
		int level;
		ServerBalanceService.ParseComplexId(complexMechId, out name, out rank, out level);

		// Only the base name parsed from the complex id selects the resource, and the callback
		// does nothing once the holder fails SafeCheck.
		ResourceProvider<IHangarMech>.instance.MakeAsync(name, (holder, resource) =>
		{
			if (!hangarMechResourceHolder.SafeCheck())
			{
				return;
			}

			var hasRoot = resource.FindIface<IHasRoot>();
			if (hasRoot == null)
			{
				return;
			}

			// The holder gets the root before skinning and equipping, so it has the mech even if
			// equipping never starts.
			hangarMechResourceHolder.OnMechLoaded(hasRoot);

			var skinnable = resource.FindIface<ISkinnable>();
			if (skinnable != null)
			{
				skinnable.SkinId = skinId;
			}

			var slotCollection = resource.FindIface<IEquipmentSlotCollection>();

			// A mech without a slot collection returns here without equipping, so OnAllFinished is
			// not called on this path.
			if (slotCollection == null)
			{
				return;
			}
				
			HangarEquipmentFactory.EquipMechActorAsync(resource, slots, hangarMechResourceHolder, 
				loadedEquipmentList =>
				{
					if (hangarMechResourceHolder.SafeCheck())
					{
						hangarMechResourceHolder.OnAllFinished();
					}
				});
		}, hangarMechResourceHolder.ResourcesHolderGameObject);

		return hangarMechResourceHolder;
	}
	
	private static IResource SpawnMech(string mechId, List<SlotsKeyValuePair> slots)
	{
		// The hangar resource is used when the provider has one; otherwise MechFactory builds a
		// battle mech, and either result then gets the same slot equipping.
		var mechActor = Make(mechId) ?? MechFactory.SpawnMech(mechId, slots) as IResource;
		if (mechActor == null)
		{
			return null;
		}
		HangarEquipmentFactory.EquipMechActor(mechActor, slots);

		return mechActor;
	}

	private static IResource SpawnMech(string id, string itemId, int level, int rank, string skinId)
	{
		var complexId = AbstractFullInfo.FullClassId(itemId, level, rank);

		// Only the hangar lookup parses the complex id; the MechFactory fallback takes the raw
		// parts and sets the inventory id and skin itself.
		var mech = Make(complexId) ?? MechFactory.SpawnMech(id, itemId, level, rank, skinId) as IResource;
		if (mech == null)
		{
			return null;
		}

		var skinnable = mech.FindIface<ISkinnable>();
		skinnable.SkinId = AbstractFullInfo.FullSkinId(itemId, skinId);

		return mech;
	}

	/// <summary>
	/// Level and rank are parsed out and dropped, because the provider is keyed by name alone.
	/// </summary>
	private static IResource Make(string complexId)
	{
		string name;
		int rank;
		int level;
		ServerBalanceService.ParseComplexId(complexId, out name, out rank, out level);

		var mech = ResourceProvider<IHangarMech>.instance.Make(name);
		return mech;
	}
}
