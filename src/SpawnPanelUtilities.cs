/*
 * Static helpers that read Match.instance to answer spawn questions: whether slots remain, what
 * state a slot is in, and whether a slot can be spawned. Autospawn waits until the network match
 * has loaded its available mech or the team is assigned. It then selects the preset of the first
 * mech across all presets, spawns its hangar slot and marks that preset final.
 */
using System.Collections.Generic;
using Game.Actor;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Match;
using Game.Team;
using UnityEngine;
using Random = UnityEngine.Random;

public static class SpawnPanelUtilities
{
	public static bool HasUnspawnedSlots()
	{
		return Match.instance.availableMechsCount > 0;
	}

	public static bool HasBrokenMechs()
	{
		// Spawned is total minus available: 3 mechs with 2 available gives 1, and that counts as
		// broken only when there is no player actor and the match is not in PLAYING.
		int mechsSpawned = Match.instance.mechCount - Match.instance.availableMechsCount;

		if (Match.instance.matchState == MatchState.PLAYING || mechsSpawned == 0 ||
		    (mechsSpawned == 1 && PlayerActor.instance != null))
		{
			return false;
		}

		return true;
	}

	public static bool CanSpawn()
	{
		return HasUnspawnedSlots() || MatchContext.ResurrectionService.CanResurrect();
	}

	public static bool NeedLaunchAutospawn
	{
		get { return (Match.instance != null && Match.instance.NeedLaunchAutospawn); }
	}

	public static void Autospawn()
	{
		var networkMatch = Match.instance as INetworkMatch;
		if (networkMatch != null && !networkMatch.IsAvailableMechLoaded)
		{
			networkMatch.ConnectedEvent += SpawnFirstMechInAnyPreset;
		}
		else if (Match.instance.team == null)
		{
			Match.instance.TeamAssignedEvent += team => { SpawnFirstMechInAnyPreset(); };
		}
		else
		{
			SpawnFirstMechInAnyPreset();
		}
	}

	public static bool IsSlotCurrentlySelected(int slotIndex)
	{
		if (Match.instance == null)
		{
			return false;
		}
		return slotIndex == Match.instance.SelectedSlot;
	}

	public static void SpawnSlot(int slotIndex, string pointName = "base")
	{
		// Unavailable slots are skipped without sending a request.
		if (!Match.instance.IsMechAvailableForSelection(slotIndex))
		{
			return;
		}

		Match.instance.RequestSpawnPlayerActor(slotIndex, pointName);
	}

	public static bool IsSlotAvailableForSelection(int slotIndex)
	{
		return Match.instance != null && Match.instance.IsMechAvailableForSelection(slotIndex);
	}

	public static bool IsSlotUnused(int slotIndex)
	{
		return Match.instance != null && Match.instance.IsMechUnused(slotIndex);
	}

	public static List<MechDataWrapper> GetCurrentPresetGarage()
	{
		var dataWrappers = new List<MechDataWrapper>();
		int presetIndex = MatchContext.MatchPresetsService.ActivePreset;
		int mechsInPresetCount = Match.instance.GetMechsCountFromPreset(presetIndex);
		// Same slot count rule as SetupSpawnElements in SpawnPanel: the larger of garage slots and
		// preset mechs.
		int minSlotsToShow = Mathf.Max(Player.garage.MechSlotsCount, mechsInPresetCount);

		for (int i = 0; i < minSlotsToShow; i++)
		{
			MechDataWrapper wrapper = Match.instance.GetMechDataBySlotAndPresetForSelection(i, presetIndex);
			dataWrappers.Add(wrapper);
		}

		return dataWrappers;
	}

	public static SpawnElementState GetSpawnElementStateByIndex(int slot)
	{
		var isSlotAvailableForSelection = IsSlotAvailableForSelection(slot);
		var isSlotUnused = IsSlotUnused(slot);
		var slotCurrentlySelected = IsSlotCurrentlySelected(slot) && PlayerActor.instance != null;

		if (slotCurrentlySelected)
		{
			return SpawnElementState.InUse;
		}

		if (!isSlotUnused)
		{
			if (isSlotAvailableForSelection)
			{
				return SpawnElementState.ReadyForResurrection;
			}
			return SpawnElementState.Broken;
		}
		return SpawnElementState.ReadyForAction;
	}

	private static void SpawnFirstMechInAnyPreset()
	{
		List<MechMessage> spawnableMechs = Player.garage.AllPresetsMechs;
		// An empty list spawns nothing.
		if (spawnableMechs.Count == 0)
		{
			return;
		}
		
		Match.instance.SelectMechsPreset(spawnableMechs[0].presetIndex);
		SpawnSlot(spawnableMechs[0].hangarSlot);
		
		MatchContext.MatchPresetsService.SetCurrentPresetAsFinal();
	}
}
