/*
 * Mimics the garage mech API. Load is the one call that still goes to the REST mech resource;
 * every other operation edits the local Player data on the next frame through the coroutine runner
 * and then calls onSuccess. This keeps the same asynchronous callback shape a server reply would
 * have. None of the deferred paths calls onFail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using static BattleMechs.Client.RestApiClient;
using Game.Core;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;

namespace Mock
{
	public class MockGarageMechsApiProvider : GarageMechsApiProviderBase, IGarageMechsApiProvider
	{
		public void Load(Action onSuccess, Action<PlayerRequestFailInfo> onFail)
		{
			// The error callback's code, error and message are turned into a PlayerRequestFailInfo
			// before onFail gets them.
			RestApiClient.MechResource.Info(mechsList =>
			{
				ResetMechs(mechsList.mechs);
				onSuccess.SafeInvoke();
			}, (errCode, rerr, emsg) => onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg)));
		}

		public void Add(int presetIndex, int garageSlotIdx, string mechClassId, string source, Action<MechMessage> onSuccess,
			Action<PlayerRequestFailInfo> onFail)
		{
			ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
			{
				// The new mech is an entry already present in Player.Mechs, taken through
				// CollectionExtensions.GetRandom. That same object is appended to the server mech
				// list after the target slot has been cleared.
				MechMessage newMech = Solvovel.App.Utils.Extensions.CollectionExtensions.GetRandom(Player.Mechs);
				RemoveLocalMechFromSlot(presetIndex, garageSlotIdx);
				Player.ServerPlayerData.mechs.Add(newMech);
				onSuccess.SafeInvoke(newMech);
			});
		}

		public void InstallMechInSlot(int presetIndex, int garageSlotIdx, string mechId, Action onSuccess,
			ErrorCallback onFail)
		{
			ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
			{
				SetLocalMechsInSlot(mechId, presetIndex, garageSlotIdx);
				onSuccess.SafeInvoke();
			});
		}

		public void AddGarageSlot(Action onSuccess, Action<PlayerRequestFailInfo> onFail)
		{
			ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
			{
				// Without loaded player data the slot count is left alone, but onSuccess still
				// runs.
				if (Player.ServerPlayerData != null)
				{
					Player.ServerPlayerData.hangarSlotsCount++;
				}
				onSuccess.SafeInvoke();
			});
		}

		/// <summary>
		/// onSuccess is invoked with the updated mech on the next frame.
		/// </summary>
		public void UpdateMechInfo(string mechId, Action<MechMessage> onSuccess, ErrorCallback onFail)
		{
			ApplicationContext.CoroutineRunner.ExecuteAtNextFrame(() =>
			{
				// If no mech has that id, null is passed on to both UpdateMech and onSuccess.
				var mech = Player.Mechs.FirstOrDefault(x => x.id == mechId);
				UpdateMech(mech);
				onSuccess.SafeInvoke(mech);
			});
		}
	}
}
