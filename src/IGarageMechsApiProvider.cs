/*
 * Server calls for garage mechs: loading, adding a mech to a preset's garage slot, installing a
 * mech in a slot, buying a garage slot and refreshing one mech's info.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Message;
using BattleMechs.Client.Request;

public interface IGarageMechsApiProvider
{		
	void Load (Action onSuccess, Action<PlayerRequestFailInfo> onFail);
	/// <summary>
	/// Adds a mech of the given class id into the slot at presetIndex and garageSlotIdx, and passes
	/// the resulting MechMessage to onSuccess.
	/// </summary>
	void Add (int presetIndex, int garageSlotIdx, string mechClassId, string source ,Action<MechMessage> onSuccess , Action<PlayerRequestFailInfo> onFail);
	/// <summary>
	/// Failure goes to an ErrorCallback here, whereas Load, Add and AddGarageSlot pass a
	/// PlayerRequestFailInfo.
	/// </summary>
	void InstallMechInSlot (int presetIndex ,int garageSlotIdx, string mechId, Action onSuccess, ErrorCallback onFail);
	void AddGarageSlot (Action onSuccess, Action<PlayerRequestFailInfo> onFail);
	void UpdateMechInfo (string mechId, Action<MechMessage> onSuccess, ErrorCallback onFail);
}
