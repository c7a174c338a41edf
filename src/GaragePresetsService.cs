/*
 * Garage-side preset service. It buys presets through the API provider and scopes garage mech
 * queries to ActivePreset by delegating to Player.garage. It uses the garage strategy and saves
 * the chosen preset after each successful change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client;
using BattleMechs.Client.Message;

public class GaragePresetsService : PresetsServiceBase
{
    private readonly IPresetsApiProvider _presetsApiProvider = new PresetsApiProvider();

    public void BuyPreset(Action onSuccess, ErrorCallback onError)
    {
        _presetsApiProvider.BuySet(onSuccess, onError);
    }

    public List<MechFullInfo> GetPresetMechs(bool includeEmptySlots = false)
    {
        return Player.garage.GetMechs(includeEmptySlots, ActivePreset);
    }

    public List<MechFullInfo> GetPresetMechsFullInfos(bool includeEmptySlots)
    {
        return Player.garage.GetMechs(includeEmptySlots, ActivePreset);
    }

    public List<MechFullInfo> GetPresetFreeMechs()
    {
        return Player.garage.GetFreeMechs(ActivePreset);
    }

    public MechMessage GetPresetMechBySlot(int slotIdx)
    {
        return Player.garage.GetMechBySlot(slotIdx, ActivePreset);
    }

    public MechFullInfo GetPresetMechInfoBySlot(int slotIdx)
    {
        return Player.garage.GetMechInfoBySlot(slotIdx, ActivePreset);
    }

    public int GetPresetMechsCount()
    {
        return Player.garage.GetMechsCount(ActivePreset);
    }

    public bool HasMechsInOtherPresets()
    {
        // Also counts mechs whose presetIndex is negative, that is mechs in no preset, not only
        // mechs in other presets.
        return Player.Mechs.Count(x => x.presetIndex != ActivePreset) > 0;
    }

    protected override IPresetsServiceStrategy CreateStrategy()
    {
        return new PresetServiceGarageStrategy();
    }

    protected override void OnChanged()
    {
        // TryChangeSet calls this after setting ActivePreset, so the new index is the one written
        // to PlayerPrefs.
        base.OnChanged();

        SavePresetChoice();
    }
}
