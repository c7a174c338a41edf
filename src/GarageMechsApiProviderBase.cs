/*
 * Static helpers that change the cached mech list in Player.ServerPlayerData in place, so local
 * state matches what the server has confirmed. A slot assignment is a preset index plus a hangar
 * slot index, and -1 in both means unassigned. Only ResetMechs checks for missing player data; the
 * other helpers expect it to be loaded.
 */
using System.Collections.Generic;

using BattleMechs.Client.Message;

public abstract class GarageMechsApiProviderBase
{
	protected static void ResetMechs(List<MechMessage> mechs)
	{
		FullPlayer serverPlayerData = Player.ServerPlayerData;
		if (serverPlayerData != null)
		{
			serverPlayerData.mechs.Clear();
			serverPlayerData.mechs.AddRange(mechs);
		}
	}

	protected static void UpdateMech(MechMessage mech)
	{
		// Keeps the position of the first entry with this id. RemoveAll drops every entry with
		// that id, and the new message goes back in at the saved index. Example: [A,B,C] with B
		// updated gives index 1, then [A,C], then [A,B',C]. Each removed entry sits at or after
		// the saved index, so the index is still within the shortened list.
		int index = Player.ServerPlayerData.mechs.FindIndex((MechMessage m) => m.id == mech.id);
		if (index != -1)
		{
			Player.ServerPlayerData.mechs.RemoveAll((MechMessage m) => m.id == mech.id);
			Player.ServerPlayerData.mechs.Insert(index, mech);
		}
		else
		{
			Player.ServerPlayerData.mechs.Add(mech);
		}
	}

	protected static void SetLocalMechsInSlot(string mechId, int presetIndex, int newSlot)
	{
		MechMessage mechMessage = Player.ServerPlayerData.mechs.Find((MechMessage m) => m.id == mechId);
		// Swap example: mech X in preset 0 slot 2 goes to preset 0 slot 1, which holds Y. Y moves
		// to preset 0 slot 2 and X to slot 1. If X had -1/-1, Y becomes unassigned.
		MechMessage occupyingMech = Player.ServerPlayerData.mechs.Find((MechMessage m) => m.presetIndex == presetIndex && m.hangarSlot == newSlot && m.id != mechId);
		if (occupyingMech != null)
		{
			occupyingMech.hangarSlot = mechMessage.hangarSlot;
			occupyingMech.presetIndex = mechMessage.presetIndex;
		}
		mechMessage.hangarSlot = newSlot;
		mechMessage.presetIndex = presetIndex;
	}

	protected static void RemoveLocalMechFromSlot(int presetIndex, int slotIdx)
	{
		// A negative index means no slot is given, so there is nothing to clear.
		if (slotIdx < 0 || presetIndex < 0)
		{
			return;
		}
		MechMessage mechMessage = Player.ServerPlayerData.mechs.Find((MechMessage m) => m.presetIndex == presetIndex && m.hangarSlot == slotIdx);
		if (mechMessage != null)
		{
			// -1/-1 marks the mech as unassigned without removing it from the list.
			mechMessage.hangarSlot = -1;
			mechMessage.presetIndex = -1;
		}
	}
}
