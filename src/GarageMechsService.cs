/*
 * Handles the player's garage mechs. It sends load, add, install and slot-purchase requests to an
 * API provider and answers queries over the shared Player.Mechs list. Several provider success
 * callbacks are wrapped: one raises MechBoughtEvent, one plays a purchase sound, and one
 * broadcasts the updated mech and copies ability equipment levels. Queries filter by preset index
 * and hangar slot, treating a negative hangarSlot as unslotted and a negative presetIndex as
 * outside any preset. Every MechFullInfo is built through CreateMechFullInfo, which attaches the
 * matching server upgrade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Actor;
using Game.Core;
using Game.Mail;
using JetBrains.Annotations;
using Scripts.Utils;

public class GarageMechsService
{
    private readonly IGarageMechsApiProvider _mechsApiProvider = new GarageMechsApiProvider();

    public event Action<MechFullInfo> MechBoughtEvent;

    [UsedImplicitly]
    public int MechSlotsCount => Player.ServerPlayerData != null ? Player.ServerPlayerData.hangarSlotsCount : 0;

    public int AllMechsCount => Player.Mechs.Count(m => m.hangarSlot >= 0);

    public int PresetFreeMechsCount => Player.Mechs.Count(m => m.presetIndex < 0);

    public int FreeAllMechsCount => Player.Mechs.Count(m => m.hangarSlot < 0);

    public List<MechMessage> AllPresetsMechs => Player.Mechs.Where(x => x.presetIndex >= 0).ToList();

    public void Load(Action onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        _mechsApiProvider.Load(onSuccess, onFail);
    }

    public void Add(int targetPreset, int garageSlotIdx, string mechClassId, string source, Action<MechMessage> onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        _mechsApiProvider.Add(targetPreset, garageSlotIdx, mechClassId, source, message =>
        {
            // The caller's callback runs first, then subscribers receive a freshly built
            // MechFullInfo that includes the mech's upgrade.
            onSuccess.SafeInvoke(message);
            MechBoughtEvent.SafeInvoke(CreateMechFullInfo(message));
        }, onFail);
    }

    public void InstallMechInSlot(int targetPreset, int garageSlotIdx, string mechId, Action onSuccess, ErrorCallback onFail)
    {
        _mechsApiProvider.InstallMechInSlot(targetPreset, garageSlotIdx, mechId, onSuccess, onFail);
    }

    public void AddGarageSlot(Action onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        _mechsApiProvider.AddGarageSlot(
            () =>
            {
                // The purchase sound plays before the caller's success callback runs.
                UISoundsController.instance.PlaySound(UISounds.BuyResearchGold);
                onSuccess.SafeInvoke();
            }, onFail);
    }

    public void UpdateMechInfo(string mechId, Action<MechFullInfo> onSuccess = null, ErrorCallback onFail = null)
    {
        _mechsApiProvider.UpdateMechInfo(
            mechId,
            mech =>
            {
                // The info is built once and shared by the broadcast and the caller's callback,
                // and equipment syncing runs before the caller is notified.
                var mechFullInfo = CreateMechFullInfo(mech);

                ItemUpdatedMessage.Send(mechFullInfo);
                UpgradeAbilityItems(mech);

                onSuccess.SafeInvoke(mechFullInfo);
            }, onFail);
    }

    private void UpgradeAbilityItems(MechMessage mechMessage)
    {
        // Only equipment whose type has a non-empty AbilityUpgradeType is touched; level and rank
        // are copied from the mech's slot item into the server equipment record for this mech id
        // and slot key.
        foreach (var mechSlot in mechMessage.slots)
        {
            var equipmentInfo = Player.equipment.GetEquipmentById(mechSlot.value.id);
            if (equipmentInfo == null || equipmentInfo.AbilityUpgradeType.IsNullOrEmpty())
            {
                continue;
            }

            var mechItem = mechSlot.value;
            var equipment = Player.equipment.GetServerEquipmentInSlot(mechMessage.id, mechSlot.key);
            equipment.level = mechItem.level;
            equipment.rank = mechItem.rank;
        }
    }

    public MechMessage GetMechById(string mechId)
    {
        return Player.Mechs.Find(m => m.id == mechId);
    }

    public MechFullInfo CreateMechFullInfo(MechMessage mech)
    {
        // A null mech gives null, so lookups by id or slot pass "not found" through unchanged.
        var mechInfo = mech != null ? new MechFullInfo(mech) : null;
        var serverPlayerData = Player.ServerPlayerData;
        if (mechInfo != null && serverPlayerData != null && serverPlayerData.upgrades != null)
        {
            // FindLast picks the last upgrade entry whose itemId equals the mech id, so a later
            // entry wins over an earlier one for the same mech.
            mechInfo.SetUpgrade(serverPlayerData.upgrades.FindLast(u => u.itemId == mech.id));
        }

        return mechInfo;
    }

    public MechFullInfo GetMechInfoById(string mechId)
    {
        return CreateMechFullInfo(GetMechById(mechId));
    }

    public IActor SpawnCurrentPresetMechByIndex(int index, int presetIndex)
    {
        // The index counts positions in this preset's mechs in Player.Mechs order, not hangar
        // slots.
        var mech = GetMechByIndex(index, presetIndex);
        return MechFactory.SpawnMech(mech);
    }

    public List<MechFullInfo> GetMechs(bool includeEmptySlots, int presetIndex)
    {
        // Without a mech list there are no slots to report, so an empty list is returned.
        if (Player.Mechs == null)
        {
            return new List<MechFullInfo>();
        }

        var mechsFullInfos = new List<MechFullInfo>(MechSlotsCount);
        // Walks slot indices 0 to MechSlotsCount - 1. With includeEmptySlots, empty slots add null
        // so list positions match slot numbers; for example, 3 slots with a mech only in slot 1
        // give [null, info, null], and without the flag just [info].
        for (var i = 0; i < MechSlotsCount; i++)
        {
            var mech = GetMechBySlot(i, presetIndex);
            if (mech != null && mech.presetIndex != presetIndex)
            {
                continue;
            }

            var mechInfo = CreateMechFullInfo(mech);
            if (mechInfo != null || includeEmptySlots)
            {
                mechsFullInfos.Add(mechInfo);
            }
        }

        return mechsFullInfos;
    }

    public List<MechFullInfo> GetMechsFullInfos()
    {
        return Player.Mechs.Select(CreateMechFullInfo).ToList();
    }

    public List<MechFullInfo> GetMechsFullInfos(int presetIndex)
    {
        return GetMechs(presetIndex).Select(CreateMechFullInfo).ToList();
    }

    public List<MechFullInfo> GetFreeMechs(int presetIndex)
    {
        // Keeps the preset's mechs that have no hangar slot.
        return GetMechs(presetIndex).Where(m => m.hangarSlot < 0).Select(m => CreateMechFullInfo(m)).ToList();
    }

    [UsedImplicitly]
    public MechMessage GetMechBySlot(int slotIdx, int presetIndex)
    {
        var mechsList = GetMechs(presetIndex);
        // An out-of-range slot returns null before the search. The preset list is rebuilt on every
        // call, so the slot loop in GetMechs(bool, int) rebuilds it once per slot.
        return !slotIdx.InListRange(MechSlotsCount) ? null : mechsList.Find(m => m.hangarSlot == slotIdx);
    }

    public MechFullInfo GetMechInfoBySlot(int slotIdx, int presetIndex)
    {
        return CreateMechFullInfo(GetMechBySlot(slotIdx, presetIndex));
    }

    [UsedImplicitly]
    public int GetMechsCount(int presetIndex)
    {
        return GetMechs(presetIndex).Count(m => m.hangarSlot >= 0);
    }

    [UsedImplicitly]
    public int GetPresetIndex(string mechId)
    {
        var mechMessage = Player.Mechs.Find(x => x.id == mechId);
        // -1 signals that no mech has this id.
        return mechMessage != null ? mechMessage.presetIndex : -1;
    }

    private MechMessage GetMechByIndex(int index, int presetIndex)
    {
        var mechsList = GetMechs(presetIndex);
        // An index outside the preset's list gives null rather than throwing.
        return !index.InListRange(mechsList) ? null : mechsList[index];
    }

    public List<MechMessage> GetMechs(int presetIndex)
    {
        return Player.Mechs.Where(x => x.presetIndex == presetIndex).ToList();
    }
}
