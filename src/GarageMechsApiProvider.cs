/*
 * Wraps the REST calls for the player's mechs and hangar slots. On each success it copies the
 * server's answer into the cached Player.ServerPlayerData, using the static helpers of the base
 * class, before it invokes the caller's success callback. Load, Add and AddGarageSlot turn errors
 * into PlayerRequestFailInfo through RestClientUtils.GetFailInfo. InstallMechInSlot and
 * UpdateMechInfo pass the raw error code, ResponseError and ErrorMessage on unchanged. Two Holder
 * fields keep the in-flight slot purchase and the single-mech info request until a response
 * arrives.
 */
using System;

using BattleMechs.Client;
using BattleMechs.Client.Message;
using static BattleMechs.Client.RestApiClient;

using Game.Core;
using Game.Mail;
using Game.Utils;

using Scripts.Utils;

public class GarageMechsApiProvider : GarageMechsApiProviderBase, IGarageMechsApiProvider
{
	/// <summary>
	/// Set when the slot purchase starts. It is released on success after LoadLightInfo has been
	/// started, and set to null on failure.
	/// </summary>
	private Holder _holderBuyHangarSlot;

	private Holder _infoReqHolder;

	public void Load(Action onSuccess, Action<PlayerRequestFailInfo> onFail)
	{
		RestApiClient.MechResource.Info(delegate(MechMessageList mechsList)
		{
			// Replaces the whole cached mech list with the server's list rather than merging the
			// two.
			ResetMechs(mechsList.mechs);
			onSuccess.SafeInvoke();
		}, delegate(int errCode, ResponseError rerr, ErrorMessage emsg)
		{
			onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg));
		});
	}

	public void Add(int presetIndex, int garageSlotIdx, string mechClassId, string source, Action<MechMessage> onSuccess, Action<PlayerRequestFailInfo> onFail)
	{
		RestApiClient.MechResource.BuyMech(mechClassId, presetIndex, garageSlotIdx, source, delegate(MechBuyMessage mechBuyMessage)
		{
			MechMessage mechMessage = mechBuyMessage.mechMessage;
			// Clears any cached mech that holds the same preset and slot first, so two mechs never
			// show in one slot. Negative indices make this step a no-op.
			RemoveLocalMechFromSlot(presetIndex, garageSlotIdx);
			Player.ServerPlayerData.mechs.Add(mechMessage);
			onSuccess.SafeInvoke(mechMessage);
		}, delegate(int errCode, ResponseError ex, ErrorMessage emsg)
		{
			onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, ex, emsg));
		});
	}

	public void InstallMechInSlot(int presetIndex, int garageSlotIdx, string mechId, Action onSuccess, ErrorCallback onFail)
	{
		RestApiClient.MechResource.Install(mechId, presetIndex, garageSlotIdx, delegate
		{
			// The cached slots change only after the server confirms. A mech already in the target
			// slot is swapped into the installed mech's old slot.
			SetLocalMechsInSlot(mechId, presetIndex, garageSlotIdx);
			onSuccess.SafeInvoke();
		}, delegate(int errCode, ResponseError ex, ErrorMessage emsg)
		{
			onFail.SafeInvoke(errCode, ex, emsg);
		});
	}

	public void AddGarageSlot(Action onSuccess, Action<PlayerRequestFailInfo> onFail)
	{
		// Sends the current slot count to the server. On success, the caller's callback and the
		// unlock mail wait until the light player info has reloaded.
		_holderBuyHangarSlot = RestApiClient.PlayerResource.BuyHangarSlot(Player.ServerPlayerData.hangarSlotsCount, delegate
		{
			Player.LoadLightInfo(delegate
			{
				onSuccess.SafeInvoke();
				MailMessenger.AddMessageToInbox(new GarageSlotUnlockedMailMessge());
			}, onFail);
			_holderBuyHangarSlot.SafeRelease();
		}, delegate(int errCode, ResponseError ex, ErrorMessage emsg)
		{
			_holderBuyHangarSlot = null;
			// An already existing slot counts as success. The cached count is bumped to catch up,
			// no mail is sent, and success is reported even when there is no player data.
			if (ex == ResponseError.BmBS_SlotAlreadyExist)
			{
				FullPlayer serverPlayerData = Player.serverPlayerData;
				if (serverPlayerData != null)
				{
					serverPlayerData.hangarSlotsCount++;
				}
				onSuccess.SafeInvoke();
			}
			else
			{
				onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, ex, emsg));
			}
		});
	}

	public void UpdateMechInfo(string mechId, Action<MechMessage> onSuccess, ErrorCallback onFail)
	{
		// Both branches release the holder before they run the callback.
		_infoReqHolder = RestApiClient.MechResource.Info(mechId, delegate(MechMessage mech)
		{
			_infoReqHolder.SafeRelease();
			UpdateMech(mech);
			onSuccess.SafeInvoke(mech);
		}, delegate(int errCode, ResponseError ex, ErrorMessage emsg)
		{
			_infoReqHolder.SafeRelease();
			onFail.SafeInvoke(errCode, ex, emsg);
		});
	}
}
