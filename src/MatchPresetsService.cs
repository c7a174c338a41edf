/*
 * Manages preset selection during a match. It falls back to the first preset that has mechs
 * whenever the current one is empty or unset. Auxiliary presets keyed by index supply icons and,
 * when any are registered, replace the server preset list as the fallback search space. The
 * strategy is chosen by matchmaking type, and SetCurrentPresetAsFinal tells it to lock further
 * switching.
 */
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Game;
using BattleMechs.Client.Message;
using Game.Match;
using Scripts.Utils;

public class MatchPresetsService : PresetsServiceBase
{
    /// <summary>
    /// When non-empty, these keys rather than the server preset count decide which presets
    /// GetFirstNonEmptyPreset considers.
    /// </summary>
    private readonly Dictionary<int, Preset> _auxPresets = new Dictionary<int, Preset>(1);

    public override void Begin()
    {
        base.Begin();
        // Runs after the base has loaded the saved index; if that preset has no slotted garage
        // mechs, another is picked, which may be -1 when none qualify.
        if (Player.garage.GetMechsCount(ActivePreset) == 0)
        {
            ActivePreset = GetFirstNonEmptyPreset();
        }
    }

    public string TryGetIcon(int presetIndex)
    {
        Preset preset;
        _auxPresets.TryGetValue(presetIndex, out preset);

        // A missing index leaves preset null, so the result is an empty string.
        return preset != null ? preset.Icon : string.Empty;
    }

    public void AddAuxPreset(int presetIndex, Preset preset)
    {
        _auxPresets[presetIndex] = preset;
    }

    public void ActualizeActivePreset()
    {
        // Unlike Begin, this counts mechs through Match.instance rather than the garage.
        if (ActivePreset < 0 || Match.instance.GetMechsCountFromPreset(ActivePreset) == 0)
        {
            ActivePreset = GetFirstNonEmptyPreset();
        }
    }

    public int GetFirstNonEmptySlot()
    {
        if (ActivePreset < 0)
        {
            return -1;
        }

        var mechs = Player.garage.GetMechs(ActivePreset);
        if (mechs == null || mechs.Count <= 0)
        {
            return -1;
        }

        // Returns the lowest hangarSlot among the preset's mechs; for example, mechs in slots 2
        // and 0 give 0.
        var slot = mechs.Min(m => m.hangarSlot);
        return slot;
    }

    private int GetFirstNonEmptyPreset()
    {
        if (_auxPresets.Count == 0)
        {
            // Scans server preset indices in ascending order and returns the first with a slotted
            // garage mech.
            for (int i = 0, count = Player.PresetsServerData.Count; i < count; i++)
            {
                if (Player.garage.GetMechsCount(i) > 0)
                {
                    return i;
                }
            }
        }
        else
        {
            var keys = new List<int>(_auxPresets.Keys);
            // Sorting makes the lowest qualifying auxiliary index win regardless of dictionary
            // order.
            keys.Sort();
            for (int i = 0, count = keys.Count; i < count; i++)
            {
                if (Match.instance.GetMechsCountFromPreset(keys[i]) > 0)
                {
                    return keys[i];
                }
            }
        }

        return -1;
    }

    protected override IPresetsServiceStrategy CreateStrategy()
    {
        // The cast gives both branches of the conditional a common type.
        return Match.instance.MmType == MatchMakingType.Duel
            ? new MatchPresetsServiceDuelStrategy()
            : (IPresetsServiceStrategy)new MatchPresetsServiceRegularStrategy();
    }

    public void SetCurrentPresetAsFinal()
    {
        Strategy.OnPresetSelected();
    }

    public override bool CanSelectPreset(int index)
    {
        // When the strategy refuses, the base rule still decides, so a preset that is available
        // and in range can be selected while switching is unlocked.
        if (IsPresetSwitchUnlocked() && Strategy.CanSwitchToPreset(index))
        {
            return true;
        }

        return base.CanSelectPreset(index);
    }

    public override bool IsPresetSwitchUnlocked()
    {
        return Strategy.PresetSwitchUnlocked();
    }
}
